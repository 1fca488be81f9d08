using System.Collections.Generic;

namespace BusinessLib {
	//This entity is akin to 'BaseDirEntries', esp. in that it's used to share and save state.
	//It's used when stepping through images. 
	public class ImagePathEntries {
		public List<string> mImagePaths;
		public int mCurIdx;

		public ImagePathEntries(List<string> aImagePaths, int aCurIdx) {
			mImagePaths	= aImagePaths;
			mCurIdx		= aCurIdx;
		}

		/// <summary>
		/// Returns null rather than throwing for a null list or an out-of-range index.
		/// </summary>
		public string GetImagePathAtIndex(int aIdx) {
			if(mImagePaths == null || aIdx < 0 || aIdx >= mImagePaths.Count) {
				return null;
			}
			return mImagePaths[aIdx];
		}

		/// <summary>
		/// mCurIdx is zero-based, so index 2 of 5 images shows "(3/5)". The list must not be null
		/// here.
		/// </summary>
		public string GetCurrentImageHeader() {
			if(mImagePaths.Count < 1) {
				return "Current Image (0/0)";
			}
			return "Current Image (" + (mCurIdx+1) + "/" + mImagePaths.Count + ")";
		}
	}
}
