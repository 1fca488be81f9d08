/*
 * Displays one image with its stored orientation applied and edits that image's tags, kept in
 * mBaseDirEntries.TagEntries under the image's path relative to the base folder. Initialize must
 * run first, since loading, tag edits and navigation read the objects it stores. Load sets
 * mRelPath. Each tag edit looks up the entry for mRelPath, changes its list in place, refreshes
 * the list box and writes all tag entries to the base folder's tag file. Previous and Next only
 * move the shared index in mImagePathEntries and pass it to the stored load callback.
 */
using BusinessLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using WpfGameLib;
using System.Diagnostics;
using static WpfGameLib.WglUtility;

namespace PhotoManager
{
    /// <summary>
    /// Interaction logic for PhotoTabUc.xaml
    /// </summary>
    public partial class PhotoTabUc : UserControl
    {
        /// <summary>
        /// Key of the current image in the tag entries: "." until an image loads, then a
        /// base-relative path such as "trip\a.jpg", or "unknown" after ClearPicTags.
        /// </summary>
        public string mRelPath = ".";
        /// <summary>
        /// While true, the click and text-box key handlers that check it return without acting.
        /// </summary>
        bool IgnoreEvents;
        /// <summary>
        /// Windows property name whose value is the EXIF orientation code read in LoadImageFile.
        /// </summary>
        private static string _orientationQuery = "System.Photo.Orientation";
        /// <summary>
        /// Called with a new image index and a flag; both navigation actions pass false.
        /// </summary>
        private Action<int, bool> mLoadTabsFromIndex;
        private BaseDirEntries mBaseDirEntries;
        private ImagePathEntries mImagePathEntries;

        public PhotoTabUc()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Give special tabs files for navigation.
        /// </summary>
        /// <param name="aBaseDirEntries"></param>
        /// <param name="aImagePathEntries"></param>
        public void Initialize(BaseDirEntries aBaseDirEntries, ImagePathEntries aImagePathEntries, Action<int, bool> aLoadTabsFromIndex)
        {
            mBaseDirEntries = aBaseDirEntries;
            mImagePathEntries = aImagePathEntries;
            mLoadTabsFromIndex = aLoadTabsFromIndex;
        }

        private void prevPicBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (IgnoreEvents)
                return;
            // Each action goes through WglUtility.ButtonActionExceptionLogging along with the
            // handler's name and a label for the control.
            WglUtility.ButtonActionExceptionLogging(PreviousButtonAction, "prevPicBtn_Click", "Previous Button");
        }

        private void prevPicBtn_KeyDown(object sender, KeyEventArgs e)
        {
            // Shift+Tab or the back-tab key steps back and a plain Tab steps forward, so tabbing
            // from this button walks through the images.
            if (e.Key == Key.OemBackTab || (e.Key == Key.Tab && Keyboard.Modifiers.HasFlag(ModifierKeys.Shift)))
            {
                WglUtility.ButtonActionExceptionLogging(PreviousButtonAction, "prevPicBtn_KeyDown", "Previous Button");
                return;
            }
            if (e.Key == Key.Tab)
                WglUtility.ButtonActionExceptionLogging(NextButtonAction, "prevPicBtn_KeyDown", "Previous Button");
        }

        private void nextPicBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (IgnoreEvents)
                return;
            WglUtility.ButtonActionExceptionLogging(NextButtonAction, "nextPicBtn_Click", "Next Button");
        }

        private void tagaddTagBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (IgnoreEvents)
                return;
            WglUtility.ButtonActionExceptionLogging(() => AddTagTb(tagaddTagTb), "tagaddTagBtn_Click", "Add Tag Button");
        }

        private void tagReplaceTagBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (IgnoreEvents)
                return;
            WglUtility.ButtonActionExceptionLogging(() => ReplaceTagTb(prevTagTb), "tagReplaceTagBtn_Click", "Replace Tags Button");
        }

        private void tagmodifyTagBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (IgnoreEvents)
                return;
            WglUtility.ButtonActionExceptionLogging(() => ModifyTagTb(tagmodifyTagTb), "tagmodifyTagBtn_Click", "Modify Tag Button");
        }

        private void tagdeleteTagBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (IgnoreEvents)
                return;
            WglUtility.ButtonActionExceptionLogging(DeleteTagTb, "tagdeleteTagBtn_Click", "Delete Tag Button");
        }

        private void tagaddTagTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (IgnoreEvents)
                return;
            // Only Enter submits; other keys are left to the text box.
            if (e.Key != Key.Return)
                return;
            WglUtility.ButtonActionExceptionLogging(() => AddTagTb(tagaddTagTb), "tagaddTagTb_KeyDown", "Add Tag Box");
        }

        private void tagmodifyTagTb_KeyDown(object sender, KeyEventArgs e)
        {
            if (IgnoreEvents)
                return;
            if (e.Key != Key.Return)
                return;
            WglUtility.ButtonActionExceptionLogging(() => ModifyTagTb(tagmodifyTagTb), "tagmodifyTagTb_KeyDown", "Modify Tag Box");
        }

        private void helpBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // The relative path resolves against the process's current directory; any failure
                // to start it is reported in a message box rather than thrown.
                Process.Start("Web\\instructions.htm");
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Load Instructions got ex: " + ex.Message, "Error");
            }
        }

        private void aboutBtn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            WglUtility.ButtonActionExceptionLogging(AboutAction, "about_Click", "About Menu");
        }

        public void LoadImage(string aPath)
        {
            // A null path clears the picture and leaves mRelPath unchanged.
            if (aPath == null)
            {
                mainPic.Source = null;
                return;
            }
            // Example: base "D:\Pics" and path "D:\Pics\trip\a.jpg" give mRelPath "trip\a.jpg".
            mRelPath = ExtractRelativePath(mBaseDirEntries.GetAbsoluteBaseDir(), aPath);
            mainPic.Source = LoadImageFile(aPath);
        }

        internal void Load(bool aResetPrevTags, string aPath)
        {
            // Passing false keeps the previous-tags box, so its comma list can be applied to this
            // image with the replace button.
            if (aResetPrevTags)
                LoadPrevTagsTb(null);
            LoadImage(aPath);
            var rel_path = ExtractRelativePath(mBaseDirEntries.GetAbsoluteBaseDir(), aPath);
            // This means we don't want to include tags for file types that the program cannot read.
            if (WindowsUtility.GetImageSize(aPath) == null)
            {
                // ClearPicTags also sets mRelPath to "unknown", replacing the path LoadImage just
                // set.
                ClearPicTags();
                return;
            }
            // The list box is filled in stored order, so list box index i matches
            // IndividualTags[i], which modify and delete rely on.
            var ss = GetIndividualTagsByRelPath(mBaseDirEntries.TagEntries, rel_path);
            LoadIndividualTagsLb(ss, rel_path);
        }

        /// <summary>
        /// Returns a copy of the entry's IndividualTags, or an empty list when no entry exists for
        /// relPath.
        /// </summary>
        private List<string> GetIndividualTagsByRelPath(TagEntryList aTagEntries, string relPath)
        {
            TagEntryItem te = aTagEntries.GetRelPath(relPath);
            List<string> ss = new List<string>();
            if (te != null)
            {
                foreach (string s in te.IndividualTags)
                    ss.Add(s);
            }
            return ss;
        }

        string ExtractRelativePath(string imagesDir, string aFullPath)
        {
            // These can be null when creating a new image dir.
            if (aFullPath == null || imagesDir == null)
                return null;
            // Assumes aFullPath starts with imagesDir plus one separator; the extra 1 skips that
            // separator, and a path shorter than that throws.
            return aFullPath.Substring(imagesDir.Length + 1);
        }

        public static BitmapImage LoadImageFile(string path)
        {
            var rotate = Rotation.Rotate0;
            // The file is opened only to read orientation metadata, and the stream closes before
            // the bitmap is built from the URI.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                var bf = BitmapFrame.Create(fs, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                var metadata = bf.Metadata as BitmapMetadata;

                if (metadata != null && metadata.ContainsQuery(_orientationQuery))
                {
                    var value = metadata.GetQuery(_orientationQuery);
                    // EXIF codes 6, 3 and 8 map to 90, 180 and 270 degree turns; any other code,
                    // including the mirrored ones, leaves Rotate0. The cast expects the value
                    // boxed as a ushort.
                    if (value != null)
                        switch ((ushort)value)
                        {
                            case 6:
                                rotate = Rotation.Rotate90;
                                break;
                            case 3:
                                rotate = Rotation.Rotate180;
                                break;
                            case 8:
                                rotate = Rotation.Rotate270;
                                break;
                        }
                }
            }
            BitmapImage src = new BitmapImage();
            src.BeginInit();
            // Paths starting with ".\" or "./" become relative URIs without that prefix; any other
            // path must be absolute for new Uri to accept it.
            if (path.StartsWith(".\\") || path.StartsWith("./"))
                src.UriSource = new Uri(path.Substring(2), UriKind.Relative);
            else
                src.UriSource = new Uri(path);
            src.Rotation = rotate;
            src.EndInit();
            // Freezing makes the image read-only so it can be shared, including across threads.
            src.Freeze();
            return src;
        }

        public Rotation GetRotation()
        {
            return GetRotation(mainPic);
        }

        /// <summary>
        /// Reports the rotation applied when the shown image was loaded; a missing image or a
        /// source that isn't a BitmapImage counts as Rotate0.
        /// </summary>
        public Rotation GetRotation(Image aImage)
        {
            var src = aImage?.Source as BitmapImage;
            if (src == null)
                return Rotation.Rotate0;
            return src.Rotation;
        }

        private void AboutAction()
        {
            var abwin = new AboutWindow();
            abwin.ShowDialog();
        }

        private void DeleteTagTb()
        {
            // The selected list box index is used directly as the index into the stored tag list.
            if (tagpicTagsLb.SelectedIndex < 0)
            {
                System.Windows.MessageBox.Show("No tag selected.", "Error");
                return;
            }
            TagEntryItem te = mBaseDirEntries.TagEntries.GetRelPath(mRelPath);
            if (te == null)
            {
                System.Windows.MessageBox.Show("No entry found.", "Error");
                return;
            }
            var tg = te.IndividualTags;
            // Removes from the stored list itself, so the in-memory entries change before the file
            // write, and a failed write leaves them changed.
            tg.RemoveAt(tagpicTagsLb.SelectedIndex);
            LoadPrevTagsTb(tg);
            LoadIndividualTagsLb(tg);
            tagaddTagTb.Text = "";
            tagmodifyTagTb.Text = "";

            // The whole TagEntries collection is saved to BaseDir combined with the tag file name;
            // a failure only produces a message.
            if (!Utility.BackupWriteFile(Path.Combine(mBaseDirEntries.BaseDir, BaseDirEntries.TAGENTRIES_FILE), mBaseDirEntries.TagEntries, out string err))
                System.Windows.MessageBox.Show("Write tagentries.xml got err: " + err);
        }

        private void ModifyTagTb(TextBox aInpTb)
        {
            if (tagpicTagsLb.SelectedIndex < 0)
            {
                System.Windows.MessageBox.Show("No tag selected.", "Error");
                return;
            }
            // Commas are rejected because tag lists are converted to and from comma-separated
            // text.
            if (aInpTb.Text.Length < 1)
            {
                System.Windows.MessageBox.Show("Entry cannot be blank.", "Error");
                return;
            }
            if (aInpTb.Text.Contains(','))
            {
                System.Windows.MessageBox.Show("Entry cannot contain commas.", "Error");
                return;
            }
            TagEntryItem te = mBaseDirEntries.TagEntries.GetRelPath(mRelPath);
            List<string> tg;
            // Tags are stored lowercase, so "Beach" and "beach" end up as the same text.
            string s = aInpTb.Text.ToLowerInvariant();
            if (te == null)
            {
                System.Windows.MessageBox.Show("No entry found.", "Error");
                return;
            }
            else
            {
                tg = te.IndividualTags;
                tg[tagpicTagsLb.SelectedIndex] = s;
            }
            LoadPrevTagsTb(tg);
            LoadIndividualTagsLb(tg);
            tagaddTagTb.Text = "";
            tagmodifyTagTb.Text = "";

            if (!Utility.BackupWriteFile(Path.Combine(mBaseDirEntries.BaseDir, BaseDirEntries.TAGENTRIES_FILE), mBaseDirEntries.TagEntries, out string err))
                System.Windows.MessageBox.Show("Write tagentries.xml got err: " + err);
        }

        /// <summary>
        /// Makes the comma-separated text of the given box the current image's whole tag list. It
        /// skips the blank and comma checks used by add and modify and does not update the
        /// previous-tags box.
        /// </summary>
        private void ReplaceTagTb(TextBox aInpTb)
        {
            TagEntryItem te = mBaseDirEntries.TagEntries.GetRelPath(mRelPath);
            List<string> tg;
            if (te == null)
            {
                // With no entry yet, a new one is created from the lowercased text, and the list
                // shown is parsed from that same text.
                mBaseDirEntries.TagEntries.AddItem(new TagEntryItem(mRelPath, aInpTb.Text.ToLowerInvariant(), ""));
                tg = TagEntryItem.CommasToTagList(aInpTb.Text.ToLowerInvariant());
            }
            else
            {
                te.IndividualTags = TagEntryItem.CommasToTagList(aInpTb.Text.ToLowerInvariant());
                tg = te.IndividualTags;
            }
            LoadIndividualTagsLb(tg);
            tagaddTagTb.Text = "";
            tagmodifyTagTb.Text = "";

            if (!Utility.BackupWriteFile(Path.Combine(mBaseDirEntries.BaseDir, BaseDirEntries.TAGENTRIES_FILE), mBaseDirEntries.TagEntries, out string err))
                System.Windows.MessageBox.Show("Write tagentries.xml got err: " + err);
        }

        private void AddTagTb(TextBox aInpTb)
        {
            if (aInpTb.Text.Length < 1)
            {
                System.Windows.MessageBox.Show("Entry cannot be blank.", "Error");
                return;
            }
            if (aInpTb.Text.Contains(','))
            {
                System.Windows.MessageBox.Show("Entry cannot contain commas.", "Error");
                return;
            }
            TagEntryItem te = mBaseDirEntries.TagEntries.GetRelPath(mRelPath);
            List<string> tg;
            string s = aInpTb.Text.ToLowerInvariant();
            if (te == null)
            {
                // A first tag creates the entry for mRelPath, and the list box then shows a new
                // one-item list.
                mBaseDirEntries.TagEntries.AddItem(new TagEntryItem(mRelPath, s, ""));
                tg = new List<string>() { s };
            }
            else
            {
                tg = te.IndividualTags;
                // Appends to the stored list in place, so the entry in TagEntries is updated
                // directly.
                tg.Add(s);
            }
            LoadPrevTagsTb(tg);
            LoadIndividualTagsLb(tg);
            tagaddTagTb.Text = "";
            tagmodifyTagTb.Text = "";

            if (!Utility.BackupWriteFile(Path.Combine(mBaseDirEntries.BaseDir, BaseDirEntries.TAGENTRIES_FILE), mBaseDirEntries.TagEntries, out string err))
                System.Windows.MessageBox.Show("Write tagentries.xml got err: " + err);
        }

        /// <summary>
        /// Populate the previous picture tags textbox from a tag list
        /// </summary>
        /// <param name="aIndividualTags"></param>
        public void LoadPrevTagsTb(List<string> aIndividualTags)
        {
            if (aIndividualTags == null || aIndividualTags.Count < 1)
            {
                prevTagTb.Text = "";
                return;
            }
            // The list is joined into one comma-separated string by TagListToCommas, which
            // ReplaceTagTb can later parse back.
            prevTagTb.Text = TagEntryItem.TagListToCommas(aIndividualTags);
        }

        public void LoadIndividualTagsLb(List<string> individTags, string aRelPath)
        {
            // Setting mRelPath here makes later add, modify, replace and delete act on the entry
            // for aRelPath.
            mRelPath = aRelPath;
            LoadIndividualTagsLb(individTags);
        }
        private void LoadIndividualTagsLb(List<string> individTags)
        {
            // Rebuilds the list box from scratch in list order; individTags must not be null.
            tagpicTagsLb.Items.Clear();
            foreach (string ss in individTags)
                tagpicTagsLb.Items.Add(ss);
        }

        internal void ClearPicTags()
        {
            // Marks that no taggable image is shown; the list box is emptied but the previous-tags
            // box is kept.
            mRelPath = "unknown";
            tagpicTagsLb.Items.Clear();
        }

        private void PreviousButtonAction()
        {
            // At index 0 there is no earlier image, so nothing happens.
            if (mImagePathEntries.mCurIdx < 1)
                return;
            mImagePathEntries.mCurIdx--;
            mLoadTabsFromIndex(mImagePathEntries.mCurIdx, false);
        }
        private void NextButtonAction()
        {
            // Example: with 5 paths and index 4 this returns; otherwise the index moves up by one
            // and is passed to the callback.
            if (mImagePathEntries.mCurIdx >= mImagePathEntries.mImagePaths.Count - 1)
                return;
            mImagePathEntries.mCurIdx++;
            mLoadTabsFromIndex(mImagePathEntries.mCurIdx, false);
        }
    }
}
