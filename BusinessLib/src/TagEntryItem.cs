using System.Collections.Generic;
using System.Linq;

namespace BusinessLib {
	/// <summary>
	/// The tags of one picture, keyed by its path relative to the repository folder. The saved
	/// form joins the tags with commas; IndividualTags is the list that the screens edit.
	/// </summary>
	public class TagEntryItem {
		public List<string> IndividualTags;
		internal string mTags;	//saved comma form, brought up to date by Condense
		internal string mThird;	//kept as read and saved, nothing uses it
		private string mRelPath;

		public TagEntryItem(string aRelPath, string aTags, string aThird) {
			mRelPath		= aRelPath;
			mTags			= aTags;
			mThird			= aThird;
			IndividualTags	= CommasToTagList(aTags);
		}

		public string RelPathValue {
			get { return mRelPath; }
		}

		/// <summary>
		/// Tags are trimmed and blank ones dropped, so "" gives an empty list.
		/// </summary>
		public static List<string> CommasToTagList(string aTags) {
			return aTags.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
		}

		public static string TagListToCommas(List<string> aTagList) {
			return string.Join(",", aTagList);
		}

		internal void Condense() {
			mTags			= TagListToCommas(IndividualTags);
		}

		/// <summary>
		/// TAG_ALL and TAG_ANY match every entry.
		/// </summary>
		internal bool HasTag(string aTag) {
			return aTag == TagCount.TAG_ALL || aTag == TagCount.TAG_ANY || IndividualTags.Contains(aTag);
		}
	}
}
