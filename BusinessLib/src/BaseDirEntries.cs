/*
 * Holds the program path, tag entries and list of base directories, and takes the first listed
 * path as the active base directory. A leading dot-slash or dot-backslash in that directory is
 * resolved against the program path.
 */
using System.Collections.Generic;
using System.IO;

namespace BusinessLib {
	public class BaseDirEntries {
		//class constants
		public const string TAGENTRIES_FILE = "tagentries.xml";
		public const string BASEDIRLIST_FILE = "baseDirList.xml";

		//Implementation
		public List<string> mBaseDirPaths;
		public string ProgramPath;
		public string BaseDir;
		public TagEntryList TagEntries;

		public BaseDirEntries(string aProgramPath, TagEntryList aTagEntries, List<string> aBaseDirPaths) {
			ProgramPath		= aProgramPath;
			TagEntries		= aTagEntries;
			mBaseDirPaths	= aBaseDirPaths;

			// The first path is taken as the base directory.
			BaseDir			= (aBaseDirPaths?.Count > 0) ? aBaseDirPaths[0] : null;
		}

		public string GetAbsoluteBaseDir() {
			string newBaseDir	= BaseDir;
			// For example, ".\photos" becomes Path.Combine(ProgramPath, "photos"). BaseDir must be
			// set here, since a null or empty list leaves it null.
			if(newBaseDir.StartsWith(@".\") || newBaseDir.StartsWith("./")) {
				newBaseDir		= Path.Combine(ProgramPath, newBaseDir.Substring(2));
			}
			return newBaseDir;
		}
	}
}
