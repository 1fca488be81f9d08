using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using BusinessLib;

namespace PhotoManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private BaseDirEntries mBaseDirEntries;
        private ImagePathEntries mImagePathEntries;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Joins both tabs to the shared repository list, its current tags and the picture list.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            List<string> lBaseDirs = null;
            if (File.Exists(BaseDirEntries.BASEDIRLIST_FILE))
                lBaseDirs = Utility.ReadBaseDirList(BaseDirEntries.BASEDIRLIST_FILE);
            mBaseDirEntries = new BaseDirEntries(AppDomain.CurrentDomain.BaseDirectory, new TagEntryList(),
                                                 lBaseDirs ?? new List<string>());
            mImagePathEntries = new ImagePathEntries(new List<string>(), 0);

            photoTab.Initialize(mBaseDirEntries, mImagePathEntries, LoadTabsFromIndex);
            searchTab.Initialize(mBaseDirEntries, mImagePathEntries, LoadTabsFromIndex, NewStartImage);

            // With no repository the photo tab can't resolve paths; the search tab's Add makes the
            // first one and loads the tabs.
            if (mBaseDirEntries.BaseDir == null)
                return;
            mBaseDirEntries.TagEntries.ReadFile(Path.Combine(mBaseDirEntries.BaseDir, BaseDirEntries.TAGENTRIES_FILE));
            searchTab.LoadSearchTab(mBaseDirEntries.BaseDir, mBaseDirEntries);
            // LoadSearchTab clears BaseDir when none of the listed repositories exists.
            if (mBaseDirEntries.BaseDir != null)
                LoadTabsFromIndex(0, true);
        }

        private void LoadTabsFromIndex(int aIdx, bool aResetPrevTags)
        {
            photoTab.Load(aResetPrevTags, mImagePathEntries.GetImagePathAtIndex(aIdx));
            photoTabItem.Header = mImagePathEntries.GetCurrentImageHeader();
        }

        private void NewStartImage()
        {
            LoadTabsFromIndex(mImagePathEntries.mCurIdx, true);
            mainTabs.SelectedItem = photoTabItem;
        }
    }
}
