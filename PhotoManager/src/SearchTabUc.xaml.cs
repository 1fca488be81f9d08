/*
 * Lets the user pick a photo repository and build the image list the host shows, either by up to
 * three cascading tag filters or from the untagged .jpg/.png files in chosen directories.
 * Initialize hands over the shared BaseDirEntries, the ImagePathEntries and two host callbacks.
 * Each action writes mImagePaths and mCurIdx and then calls a callback so the host can show the
 * result. The IgnoreEvents flag stops the selection handlers from acting while code refills or
 * reselects the combo boxes, so one refresh cannot start a nested cascade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using BusinessLib;
using WpfGameLib;

namespace PhotoManager
{
    public partial class SearchTabUc : UserControl
    {
        /// <summary>
        /// Set while code changes combo box contents or selection; the search1, search2 and
        /// repository selection actions return at once while it is true.
        /// </summary>
        private bool IgnoreEvents;
        private BaseDirEntries mBaseDirEntries;
        private ImagePathEntries mImagePathEntries;
        /// <summary>
        /// Called with the current index and true after a repository change, so the host reloads
        /// its tabs from that image.
        /// </summary>
        private Action<int, bool> mLoadTabsFromIndex;
        /// <summary>
        /// Called after a new path list and index 0 are stored, so the host starts showing the new
        /// list.
        /// </summary>
        private Action mNewStartImage;

        public SearchTabUc()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run before any handler or Load method, since they all dereference these fields.
        /// </summary>
        public void Initialize(BaseDirEntries aBaseDirEntries,
                               ImagePathEntries aImagePathEntries,
                               Action<int, bool> aLoadTabsFromIndex,
                               Action aNewStartImage)
        {
            mBaseDirEntries = aBaseDirEntries;
            mImagePathEntries = aImagePathEntries;
            mLoadTabsFromIndex = aLoadTabsFromIndex;
            mNewStartImage = aNewStartImage;
        }

        /// <summary>
        /// Each handler passes its action to WglUtility.ButtonActionExceptionLogging, together with
        /// the handler name and a label.
        /// </summary>
        private void directoriesBtn_Click(object sender, RoutedEventArgs e)
        {
            WglUtility.ButtonActionExceptionLogging(DirectoriesBtnAction,
                                                    "directoriesBtn_Click", "Directories Button");
        }

        private void search1Cb_SelectionChanged(object sender, RoutedEventArgs e)
        {
            WglUtility.ButtonActionExceptionLogging(Search1CbSelectionAction,
                                                    "search1Cb_SelectionChanged", "First Tag Search Combobox");
        }

        private void search2Cb_SelectionChanged(object sender, RoutedEventArgs e)
        {
            WglUtility.ButtonActionExceptionLogging(Search2CbSelectionAction,
                                                    "search2Cb_SelectionChanged", "Second Tag Search Combobox");
        }

        private void search1Btn_Click(object sender, RoutedEventArgs e)
        {
            WglUtility.ButtonActionExceptionLogging(Search1BtnAction,
                                                    "search1Btn_Click", "Search Button");
        }

        private void repoBrowseBtn_Click(object sender, RoutedEventArgs e)
        {
            WglUtility.ButtonActionExceptionLogging(RepoBrowseBtnAction,
                                                    "repoBrowseBtn_Click", "Repository Browse Button");
        }

        private void repoAddBtn_Click(object sender, RoutedEventArgs e)
        {
            WglUtility.ButtonActionExceptionLogging(RepoAddBtnAction,
                                                    "repoAddBtn_Click", "Repository Add Button");
        }

        private void repositoryCb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            WglUtility.ButtonActionExceptionLogging(RepoSelectionAction,
                                                    "repositoryCb_SelectionChanged",
                                                    "Repository Selection Changed");
        }

        /// <summary>
        /// If nothing is selected but items exist, selects the first item. The flag is already set,
        /// so the selection event this raises returns without acting. It then rebuilds box 2, and
        /// through it box 3, for the chosen tag.
        /// </summary>
        private void Search1CbSelectionAction()
        {
            if (IgnoreEvents)
                return;

            IgnoreEvents = true;

            if ((search1Cb.SelectedItem == null) && (search1Cb.Items.Count > 0))
                search1Cb.SelectedItem = search1Cb.Items[0];

            if (search1Cb.SelectedItem != null)
            {
                string lText1 = GetTagPortion(search1Cb.SelectedItem.ToString());
                LoadSearchCb2(lText1, TagCount.TAG_ANY, TagCount.TAG_ANY);
            }

            IgnoreEvents = false;
        }

        private void Search2CbSelectionAction()
        {
            if (IgnoreEvents)
                return;

            IgnoreEvents = true;

            // Box 2's choices depend on tag 1, and box 3's on tags 1 and 2, so both texts are
            // needed to refill box 3.
            string lText1 = GetTagPortion(search1Cb.SelectedItem.ToString());
            string lText2 = GetTagPortion(search2Cb.SelectedItem.ToString());
            LoadSearchCb2(lText1, lText2, TagCount.TAG_ANY);

            IgnoreEvents = false;
        }

        /// <summary>
        /// Returns the text before the first " (", so "beach (12)" gives "beach". Text without " ("
        /// gives "".
        /// </summary>
        public static string GetTagPortion(string aText1)
        {
            int pindex = aText1.IndexOf(" (");
            string rString;
            if (pindex < 0)
                rString = "";
            else
                rString = aText1.Substring(0, pindex);

            return rString;
        }

        /// <summary>
        /// Fills box 1 with a fixed first entry, then one entry per tag count. Selects index 0 when
        /// aCurTag is TAG_ALL, or the entry whose TagName matches it. With no match the index stays
        /// -1 and nothing is selected. IgnoreEvents is false on return, whatever its value on
        /// entry.
        /// </summary>
        public void LoadSearchCb1(string aCurTag)
        {
            int lCurSelIdx = -1;
            List<TagCount> tcList = mBaseDirEntries.TagEntries.GetTagCounts1(TagCount.TAG_ALL);

            IgnoreEvents = true;

            search1Cb.Items.Clear();
            search1Cb.Items.Add("ALL TAGGED (all)");
            if (aCurTag == TagCount.TAG_ALL)
                lCurSelIdx = 0;
            foreach (TagCount tc in tcList)
            {
                search1Cb.Items.Add(tc.ToString());
                if (tc.TagName == aCurTag)
                    lCurSelIdx = search1Cb.Items.Count - 1;
            }
            search1Cb.SelectedIndex = lCurSelIdx;
            // Cascades with aCurTag itself rather than the selected text, so boxes 2 and 3 are
            // rebuilt for the requested tag.
            LoadSearchCb2(aCurTag, TagCount.TAG_ANY, TagCount.TAG_ANY);

            IgnoreEvents = false;
        }

        /// <summary>
        /// Box 2 always starts with its ANY entry at index 0 selected, and switches to the entry
        /// whose TagName equals aTag2 if one is listed. Box 3 is then rebuilt for aTag1 and aTag2.
        /// </summary>
        private void LoadSearchCb2(string aTag1, string aTag2, string aTag3)
        {
            List<TagCount> tcList = mBaseDirEntries.TagEntries.GetTagCounts2(aTag1);

            search2Cb.Items.Clear();
            search2Cb.Items.Add("ANY (all matching above)");
            search2Cb.SelectedIndex = 0;
            foreach (TagCount tc in tcList)
            {
                search2Cb.Items.Add(tc.ToString());
                if (tc.TagName == aTag2)
                    search2Cb.SelectedIndex = search2Cb.Items.Count - 1;
            }

            LoadSearchCb3(aTag1, aTag2, TagCount.TAG_ANY);
        }

        /// <summary>
        /// Box 3 is refilled from the counts for tags 1 and 2, and its selection always resets to
        /// the ANY entry.
        /// </summary>
        private void LoadSearchCb3(string aTag1, string aTag2, string aTag3)
        {
            List<TagCount> tcList = mBaseDirEntries.TagEntries.GetTagCounts3(aTag1, aTag2);

            search3Cb.Items.Clear();
            search3Cb.Items.Add("ANY (all matching above)");
            search3Cb.SelectedIndex = 0;
            foreach (TagCount tc in tcList)
            {
                search3Cb.Items.Add(tc.ToString());
            }
        }

        /// <summary>
        /// Uses the Windows Forms folder dialog. The chosen path only goes into the text box on OK;
        /// nothing is added until the Add button.
        /// </summary>
        private void RepoBrowseBtnAction()
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                repoFileNameTextBox.Text = dialog.SelectedPath;
            }
        }

        private void RepoAddBtnAction()
        {
            DoRepoAdd();
        }

        /// <summary>
        /// Switches BaseDir to the chosen repository and reloads tags, images, counts and search
        /// boxes. The guard skips this while LoadRepositoryList rebuilds the box during an add.
        /// </summary>
        private void RepoSelectionAction()
        {
            if (IgnoreEvents)
                return;

            IgnoreEvents = true;
            mBaseDirEntries.BaseDir = repositoryCb.SelectedValue.ToString();
            ChangeRepositorySelection();
            IgnoreEvents = false;
        }

        private void DoRepoAdd()
        {
            // Leading and trailing spaces are trimmed before the existence check, so " C:\Photos "
            // is tested as "C:\Photos".
            string repoPath = repoFileNameTextBox.Text.Trim();
            if (!Directory.Exists(repoPath))
            {
                MessageBox.Show("Directory '" + repoPath + "' does not exist.");
                return;
            }

            IgnoreEvents = true;
            string lPrevBaseDir = mBaseDirEntries.BaseDir;
            // The old BaseDir and index are kept for the rollback below. The new repository takes
            // the last list index, so with two repositories already listed mCurIdx becomes 2.
            int lPrevIdx = mImagePathEntries.mCurIdx;
            mBaseDirEntries.mBaseDirPaths.Add(repoPath);
            mBaseDirEntries.BaseDir = repoPath;
            mImagePathEntries.mCurIdx = mBaseDirEntries.mBaseDirPaths.Count - 1;

            string lErrMsg;
            // If the save fails, the path, BaseDir and index are put back, so the list in memory
            // still matches the list on disk and the current repository stays selected.
            if (!Utility.WriteBaseDirList(BaseDirEntries.BASEDIRLIST_FILE,
                                          mBaseDirEntries.mBaseDirPaths, mBaseDirEntries.TagEntries,
                                          out lErrMsg))
            {
                mBaseDirEntries.mBaseDirPaths.RemoveAt(mBaseDirEntries.mBaseDirPaths.Count - 1);
                mBaseDirEntries.BaseDir = lPrevBaseDir;
                mImagePathEntries.mCurIdx = lPrevIdx;
                IgnoreEvents = false;
                MessageBox.Show(lErrMsg, "Save Error");
                return;
            }

            // BaseDir now equals the new path, so the rebuilt list selects it if the folder still
            // exists. IgnoreEvents keeps that selection from running RepoSelectionAction.
            LoadRepositoryList();

            ChangeRepositorySelection();

            IgnoreEvents = false;
        }

        private void ChangeRepositorySelection()
        {
            // Reads the tag file inside the current repository. If the read fails, an empty
            // TagEntryList is used so later tag lookups find no entries.
            bool lTagFileLoadSuccess = mBaseDirEntries.TagEntries.ReadFile(Path.Combine(mBaseDirEntries.BaseDir,
                                                                                        BaseDirEntries.TAGENTRIES_FILE));
            if (!lTagFileLoadSuccess)
                mBaseDirEntries.TagEntries = new TagEntryList();

            // TAG_DONOTHING makes FindImagesWithTag return an empty list, so no image is listed
            // until a search or a directory pick.
            mImagePathEntries.mImagePaths = FindImagesWithTag(mBaseDirEntries.BaseDir, mBaseDirEntries.TagEntries,
                                                              TagCount.TAG_DONOTHING, "", "");
            mImagePathEntries.mCurIdx = 0;

            mLoadTabsFromIndex(mImagePathEntries.mCurIdx, true);

            dirSelectUc.SetFileCounts(mBaseDirEntries.BaseDir, FileCounter, mBaseDirEntries);

            LoadSearchCb1(TagCount.TAG_ALL);
        }

        /// <summary>
        /// TAG_ALL selects every tag entry, TAG_DONOTHING returns an empty list, and any other
        /// aKey1 filters with all three keys. Each result is the entry's relative path combined
        /// with imagesDir.
        /// </summary>
        public static List<string> FindImagesWithTag(string imagesDir,
                                                     TagEntryList aTagEntries,
                                                     string aKey1, string aKey2, string aKey3)
        {
            List<string> rImgPaths = new List<string>();
            string lTag = aKey1;
            switch (aKey1)
            {
                case TagCount.TAG_ALL:
                    lTag = null;
                    break;
                case TagCount.TAG_DONOTHING:
                    return new List<string>();
                default:
                    break;
            }

            List<TagEntryItem> tag1and2and3united = null;
            if (lTag != null)
                tag1and2and3united = aTagEntries.GetAllWithTag(aKey1, aKey2, aKey3);
            else
                tag1and2and3united = aTagEntries.TheListValue;
            if (tag1and2and3united.Count < 1)
                return rImgPaths;

            foreach (TagEntryItem tei in tag1and2and3united)
            {
                // Path.Combine returns RelPathValue unchanged if it is rooted.
                rImgPaths.Add(Path.Combine(imagesDir, tei.RelPathValue));
            }
            return rImgPaths;
        }

        private void Search1BtnAction()
        {
            // Reads the combo box Text rather than SelectedItem, then strips the count suffix with
            // GetTagPortion.
            string tag1 = GetTagPortion(search1Cb.Text);
            string tag2 = GetTagPortion(search2Cb.Text);
            string tag3 = GetTagPortion(search3Cb.Text);

            mImagePathEntries.mImagePaths = FindImagesWithTag(mBaseDirEntries.GetAbsoluteBaseDir(),
                                                              mBaseDirEntries.TagEntries, tag1, tag2, tag3);
            mImagePathEntries.mCurIdx = 0;
            mNewStartImage();
        }

        private void DirectoriesBtnAction()
        {
            // At least one directory must be selected; otherwise an error box is shown and the
            // image list is left as it was.
            List<string> lDirList = dirSelectUc.SelectedPaths;
            if (lDirList.Count < 1)
            {
                MessageBox.Show("No directories selected.", "Error");
                return;
            }

            mImagePathEntries.mImagePaths = GetUntaggedList(lDirList);
            mImagePathEntries.mCurIdx = 0;
            mNewStartImage();
        }

        /// <summary>
        /// Collects top-level image files from each directory, then drops those whose relative path
        /// has a tag entry. The walk runs backwards so RemoveAt does not shift items still to be
        /// visited.
        /// </summary>
        public List<string> GetUntaggedList(List<string> aImageDirs)
        {
            List<string> lUntaggedList = new List<string>();
            foreach (string lImageDir in aImageDirs)
            {
                lUntaggedList.AddRange(GetImageFilesInDir(lImageDir));
            }

            for (int j = lUntaggedList.Count - 1; j >= 0; j--)
            {
                string lFullPath = lUntaggedList[j];
                string lRelPath = ExtractRelativePath(mBaseDirEntries.GetAbsoluteBaseDir(), lFullPath);
                if (mBaseDirEntries.TagEntries.GetRelPath(lRelPath) != null)
                    lUntaggedList.RemoveAt(j);
            }

            return lUntaggedList;
        }

        /// <summary>
        /// Cuts aImagesDir and one separator off the front. With "C:\Photos" and
        /// "C:\Photos\2020\a.jpg" it returns "2020\a.jpg". aFullPath must start with aImagesDir
        /// plus a separator, or the result is wrong or Substring throws.
        /// </summary>
        public static string ExtractRelativePath(string aImagesDir, string aFullPath)
        {
            return aFullPath.Substring(aImagesDir.Length + 1);
        }

        /// <summary>
        /// Callback for dirSelectUc.SetFileCounts; aArg must be a BaseDirEntries. It counts images
        /// in aPath that have no tag entry, matching paths by exact string compare. For 5 files of
        /// which 2 are tagged, it returns 3.
        /// </summary>
        private int FileCounter(string aPath, object aArg)
        {
            BaseDirEntries lBaseDirEntries = aArg as BaseDirEntries;

            List<string> lDirFiles = GetImageFilesInDir(aPath);

            string lBaseDir = lBaseDirEntries.GetAbsoluteBaseDir();
            foreach (TagEntryItem tei in lBaseDirEntries.TagEntries)
            {
                string lTeiPath = Path.Combine(lBaseDir, tei.RelPathValue);
                if (lDirFiles.Contains(lTeiPath))
                    lDirFiles.Remove(lTeiPath);
            }

            return lDirFiles.Count;
        }

        /// <summary>
        /// Only files directly in the folder are listed. The extension test is case-insensitive, so
        /// "IMG.JPG" matches, but ".jpeg" does not.
        /// </summary>
        public static List<string> GetImageFilesInDir(string imagesDir)
        {
            var extensions = new[] { ".jpg", ".png" };
            return Directory.GetFiles(imagesDir)
                    .Where(f => extensions.Contains(Path.GetExtension(f).ToLower()))
                    .ToList();
        }

        /// <summary>
        /// Loads the tab on start without firing selection actions. aFcArg is handed to
        /// FileCounter, so it must be a BaseDirEntries.
        /// </summary>
        public void LoadSearchTab(string aBaseDir, object aFcArg)
        {
            IgnoreEvents = true;

            LoadRepositoryList();

            dirSelectUc.SetFileCounts(aBaseDir, FileCounter, aFcArg);

            LoadSearchCb1(TagCount.TAG_ALL);

            IgnoreEvents = false;
        }

        /// <summary>
        /// Lists only the repository paths whose folders exist. mBaseDirPaths itself is not
        /// changed, so a missing folder shows up again if it reappears.
        /// </summary>
        public void LoadRepositoryList()
        {
            bool lRemovedInvalid = false;

            repositoryCb.Items.Clear();
            foreach (string bdPath in mBaseDirEntries.mBaseDirPaths)
            {
                if (Directory.Exists(bdPath))
                    repositoryCb.Items.Add(bdPath);
                else
                    lRemovedInvalid = true;
            }
            if (lRemovedInvalid)
                MessageBox.Show("At least one invalid repository has been removed from the list.", "Error");

            // Selects the entry equal to BaseDir, or the first entry when BaseDir is not listed.
            // Setting SelectedIndex raises SelectionChanged, which reloads the repository unless
            // IgnoreEvents is set.
            if (repositoryCb.Items.Count > 0)
            {
                int lRepositoryIdx = -1;
                for (int j = 0; j < repositoryCb.Items.Count; j++)
                {
                    if (repositoryCb.Items[j].ToString() == mBaseDirEntries.BaseDir)
                    {
                        lRepositoryIdx = j;
                        break;
                    }
                }
                repositoryCb.SelectedIndex = lRepositoryIdx >= 0 ? lRepositoryIdx : 0;
            }
            // BaseDir is synced to what is shown, so a stale BaseDir is replaced by the fallback,
            // or by null when no listed repository exists.
            mBaseDirEntries.BaseDir = repositoryCb.SelectedValue?.ToString();
        }
    }
}
