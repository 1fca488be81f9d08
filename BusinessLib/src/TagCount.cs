using System.Collections.Generic;

namespace BusinessLib {
	//For each tag, associate it with a list of image location(s)
	public class TagCount {
		public const string TAG_ALL		= "ALL TAGGED";
		public const string TAG_ANY		= "ANY";
		public const string TAG_DONOTHING	= "DO NOTHING";

		public string TagName;
		public List<string> RelPaths;	//relative paths of the images with the given tag

		public TagCount() {
			TagName		= "";
			RelPaths	= new List<string>();
		}

		/// <summary>
		/// A null first path leaves the list empty, giving a count of 0.
		/// </summary>
		public TagCount(string aTagName, string aFirstRelPath) {
			TagName		= aTagName;
			RelPaths	= new List<string>();
			if(aFirstRelPath != null) {
				RelPaths.Add(aFirstRelPath);
			}
		}

		/// <summary>
		/// Duplicate paths are ignored, so the count in ToString is the number of distinct images.
		/// </summary>
		public void Add(string aRelPath) {
			if(RelPaths.Contains(aRelPath)) {
				return;
			}
			RelPaths.Add(aRelPath);
		}

		public override string ToString() {
			return TagName + " (" + RelPaths.Count + ")";
		}
	}
}
