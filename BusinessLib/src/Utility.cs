/*
 * Reads and writes the XML list of base directories, and turns full image paths into relative
 * ones. Writing calls BackupWriteFile on the same path before saving the BaseDirs document there.
 */
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;

namespace BusinessLib {
	public static class Utility {
		public static string ExtractRelativePath(string imagesDir, string aFullPath) {
			// Drops the directory prefix plus one separator character, so "C:\img" and
			// "C:\img\a\b.jpg" give "a\b.jpg".
			return aFullPath.Substring(imagesDir.Length + 1);	//add additional char = '\'
		}

		public static List<string> ReadBaseDirList(string aXmlFile) {
			List<string> pathsRtn		= new List<string>();
			// A file with no BaseDirs element yields null, while a BaseDirs element without
			// BaseDir children yields an empty list.
			XElement baseDirs	= XDocument.Load(aXmlFile).Descendants("BaseDirs").FirstOrDefault();
			if(baseDirs == null) {
				return null;	//no changes to implement
			}
			foreach(var x in baseDirs.Elements("BaseDir")) {
				pathsRtn.Add(x.Value);
			}
			return pathsRtn;
		}

		public static bool WriteBaseDirList(string aXmlFile, List<string> aPaths,
				TagEntryList aTagEntries, out string aErrmsg) {
			//Backup original file, and save updated
			if(!BackupWriteFile(aXmlFile, aTagEntries, out aErrmsg)) {
				return false;
			}
			aErrmsg		= null;

			//Write out baseDirList file
			XElement baseDirs	= new XElement("BaseDirs",
									from dir in aPaths
									select new XElement("BaseDir", dir));
			XDocument doc	= new XDocument(baseDirs);
			doc.Save(aXmlFile);
			return true;
		}

		public static bool BackupWriteFile(string aPath, TagEntryList aTagEntries, out string aErrmsg) {
			if(File.Exists(aPath)) {
				if(!aTagEntries.BackupFile(aPath)) {
					aErrmsg				= "Unable to back up '" + aPath + "', save not done";
					return false;
				}
			}
			// Backup is attempted only when the file already exists; tags are condensed before
			// every write.
			aTagEntries.CondenseIndividualTags();
			if(!aTagEntries.WriteFile(aPath)) {
				aErrmsg				= "Unable to save '" + aPath + "', changes, check backup!";
				return false;
			}
			aErrmsg					= null;
			return true;
		}
	}
}
