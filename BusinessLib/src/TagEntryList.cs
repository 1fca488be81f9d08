using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace BusinessLib {
	/// <summary>
	/// The tag entries of one repository, read from and saved to its tagentries.xml.
	/// </summary>
	public class TagEntryList : IEnumerable<TagEntryItem> {
		public const string BACKUP_EXT = ".bak";

		private List<TagEntryItem> mList = new List<TagEntryItem>();

		public List<TagEntryItem> TheListValue {
			get { return mList; }
		}

		public IEnumerator<TagEntryItem> GetEnumerator() {
			return mList.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		public void AddItem(TagEntryItem aItem) {
			mList.Add(aItem);
		}

		/// <summary>
		/// Returns null when no entry has the relative path.
		/// </summary>
		public TagEntryItem GetRelPath(string aRelPath) {
			return mList.FirstOrDefault(x => x.RelPathValue == aRelPath);
		}

		/// <summary>
		/// Replaces the entries with those of the file; a missing, unreadable or garbled file
		/// returns false and leaves them as they were.
		/// </summary>
		public bool ReadFile(string aPath) {
			try {
				mList	= XDocument.Load(aPath).Root.Elements("TagEntry")
							.Select(x => new TagEntryItem((string)x.Element("RelPath"),
									(string)x.Element("Tags") ?? "", (string)x.Element("Third") ?? ""))
							.ToList();
				return true;
			}
			catch(Exception) {
				return false;
			}
		}

		public void CondenseIndividualTags() {
			foreach(TagEntryItem lItem in mList) {
				lItem.Condense();
			}
		}

		/// <summary>
		/// Saves the comma form of each entry, so CondenseIndividualTags must run first.
		/// </summary>
		public bool WriteFile(string aPath) {
			XDocument doc	= new XDocument(new XElement("TagEntries",
									from item in mList
									select new XElement("TagEntry",
										new XElement("RelPath", item.RelPathValue),
										new XElement("Tags", item.mTags),
										new XElement("Third", item.mThird))));
			try {
				doc.Save(aPath);
				return true;
			}
			catch(Exception lEx) when(lEx is IOException || lEx is UnauthorizedAccessException) {
				return false;
			}
		}

		/// <summary>
		/// Copies any file to aPath plus BACKUP_EXT, over the previous backup.
		/// </summary>
		public bool BackupFile(string aPath) {
			try {
				File.Copy(aPath, aPath + BACKUP_EXT, true);
				return true;
			}
			catch(Exception lEx) when(lEx is IOException || lEx is UnauthorizedAccessException) {
				return false;
			}
		}

		public List<TagCount> GetTagCounts1(string aTag1) {
			return GetTagCounts3(aTag1, TagCount.TAG_ANY);
		}

		public List<TagCount> GetTagCounts2(string aTag1) {
			return GetTagCounts3(aTag1, TagCount.TAG_ANY);
		}

		/// <summary>
		/// One TagCount per distinct tag of the entries that carry aTag1 and aTag2, in the order
		/// the tags are first met.
		/// </summary>
		public List<TagCount> GetTagCounts3(string aTag1, string aTag2) {
			List<TagCount> lCounts	= new List<TagCount>();
			foreach(TagEntryItem lItem in GetAllWithTag(aTag1, aTag2, TagCount.TAG_ANY)) {
				foreach(string lTag in lItem.IndividualTags) {
					TagCount lCount	= lCounts.Find(x => x.TagName == lTag);
					if(lCount == null) {
						lCounts.Add(new TagCount(lTag, lItem.RelPathValue));
					}
					else {
						lCount.Add(lItem.RelPathValue);
					}
				}
			}
			return lCounts;
		}

		public List<TagEntryItem> GetAllWithTag(string aKey1, string aKey2, string aKey3) {
			return mList.Where(x => x.HasTag(aKey1) && x.HasTag(aKey2) && x.HasTag(aKey3)).ToList();
		}
	}
}
