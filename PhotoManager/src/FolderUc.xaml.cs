/*
 * Shows a folder tree where each node carries a checkbox and a label with a per-folder count, and
 * collects the full paths of checked folders in SelectedPaths. The tree starts with one node per
 * drive. SetFileCounts rebuilds it around a single base folder and stores the counting callback
 * and its argument for later nodes. CreateTreeItem builds each node and gives a node with
 * subfolders a single "Loading..." string child. TreeViewItem_Expanded swaps that child for real
 * child nodes on first expansion, and checkbox toggles go through CheckBox_Checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;

using Func_StrObject_Int = System.Func<string, object, int>;

namespace PhotoManager
{
    /// <summary>
    /// Interaction logic for FolderUc.xaml
    /// </summary>
    public partial class FolderUc : UserControl
    {
        /// <summary>
        /// Called with a folder's full path and _FcArg to get the number shown in that folder's
        /// label; when null, labels show 0.
        /// </summary>
        private Func_StrObject_Int _FileCounter;
        private object _FcArg;

        /// <summary>
        /// Full paths of checked folders, in the order they were checked; replaced by a new empty
        /// list on each Initialize or SetFileCounts call.
        /// </summary>
        public List<string> SelectedPaths { get; private set; }

        public FolderUc()
        {
            InitializeComponent();
            Initialize(null, null);
        }

        public FolderUc(Func_StrObject_Int aFileCounter, object aFcArg)
        {
            InitializeComponent();
            Initialize(aFileCounter, aFcArg);
        }

        private void Initialize(object aFileCounter, object aFcArg)
        {
            SelectedPaths = new List<string>();
            _FileCounter = null;
            _FcArg = null;

            // A drive whose root can't be listed still gets a node, just without the expandable
            // placeholder.
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                trvStructure.Items.Add(CreateTreeItem(drive, _FileCounter, _FcArg));
            }
        }

        private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            // Uses the routed event's source, which is the node actually expanded.
            TreeViewItem item = e.Source as TreeViewItem;

            // A lone string child is the placeholder from CreateTreeItem, so this runs only on a
            // node's first expansion; later expansions keep the loaded children.
            if (item.Items.Count == 1 && item.Items[0] is string)
            {
                item.Items.Clear();

                DirectoryInfo expandedDir = null;
                if (item.Tag is DriveInfo)
                    expandedDir = (item.Tag as DriveInfo).RootDirectory;
                if (item.Tag is DirectoryInfo)
                    expandedDir = (item.Tag as DirectoryInfo);
                // Any failure while listing, such as a folder that denies access, leaves the node
                // with no children instead of propagating.
                try
                {
                    foreach (DirectoryInfo subDir in expandedDir.GetDirectories())
                    {
                        item.Items.Add(CreateTreeItem(subDir, _FileCounter, _FcArg));
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Wired to both Checked and Unchecked, so IsChecked tells which transition happened; the
        /// checkbox Tag holds the folder's full path.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            var src_cb = e.Source as CheckBox;
            if (src_cb == null)
                return;
            string dir_path = src_cb.Tag as string;
            if (dir_path == null)
                return;
            if (src_cb.IsChecked == true)
                SelectedPaths.Add(dir_path);
            else
                SelectedPaths.Remove(dir_path);
        }

        public void SetFileCounts(string basePath, Func_StrObject_Int aFileCounter, object aFcArg)
        {
            // These run before the existence check, so a missing path still resets the selection
            // and stores the new counter while the displayed tree stays as it was.
            SelectedPaths = new List<string>();
            _FileCounter = aFileCounter;
            _FcArg = aFcArg;

            if (!Directory.Exists(basePath))
            {
                MessageBox.Show("'" + basePath + "' does not exist.");
                return;
            }

            // The whole tree is replaced by one root node for basePath, whose children load on
            // expansion.
            trvStructure.Items.Clear();

            DirectoryInfo dir = new DirectoryInfo(basePath);
            trvStructure.Items.Add(CreateTreeItem(dir, aFileCounter, aFcArg));
        }

        /// <summary>
        /// This constructs tree items from a directory
        /// </summary>
        /// <param name="aPath">A DriveInfo, DirectoryInfo or string object</param>
        /// <param name="aFileCounter">A function that takes dir path strings and returns an int
        /// </param>
        /// <param name="aFcArg">An arg passed to aFileCounter</param>
        /// <returns></returns>
        private TreeViewItem CreateTreeItem(object aPath, Func_StrObject_Int aFileCounter, object aFcArg)
        {
            try
            {
                // An unsupported aPath type yields an empty item with no header or children.
                var dir = GetDirectoryInfo(aPath);
                if (dir == null)
                    return new TreeViewItem();

                GetFileList(dir);

                string dir_path = dir.FullName;
                // Example: a counter returning 12 for this folder gives a label of the folder text
                // followed by " (12)".
                int fileCount = aFileCounter == null ? 0 : aFileCounter(dir_path, aFcArg);

                var item = new TreeViewItem();

                // The STACK PANEL
                StackPanel hdrSp = new StackPanel();
                hdrSp.Orientation = Orientation.Horizontal;
                hdrSp.Height = 24;

                // The CHECKBOX
                var cb = new CheckBox() { Margin = new Thickness(2, 0, 5, 0), VerticalAlignment = VerticalAlignment.Center, Tag = dir_path };
                cb.Checked += CheckBox_Checked;
                cb.Unchecked += CheckBox_Checked;
                hdrSp.Children.Add(cb);

                // The TEXTBLOCK
                TextBlock tb = new TextBlock
                {
                    Margin = new Thickness(0, 0, 0, 3),
                    FontSize = 16,
                    Text = aPath.ToString() + " (" + fileCount + ")",
                    VerticalAlignment = VerticalAlignment.Center
                };
                hdrSp.Children.Add(tb);

                item.Header = hdrSp;
                // The item's Tag keeps the DirectoryInfo for TreeViewItem_Expanded, while the
                // checkbox Tag keeps the path string for CheckBox_Checked.
                item.Tag = dir;
                try
                {
                    // Show the LOADING... only if dir has subdirectories
                    string[] ss = Directory.GetDirectories(dir_path);
                    // Only folders with at least one subfolder get the placeholder, so empty or
                    // unreadable folders show no expander.
                    if (ss != null && ss.Length != 0)
                        item.Items.Add("Loading...");
                }
                catch (Exception) { }

                return item;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns full paths of the files directly in the folder, or an empty list when aPath
        /// can't be resolved or listing fails.
        /// </summary>
        private List<string> GetFileList(object aPath)
        {
            try
            {
                var dir = GetDirectoryInfo(aPath);
                if (dir == null)
                    return new List<string>();
                FileInfo[] fi = dir.GetFiles();
                var ss = new List<string>();
                foreach (var f in fi)
                    ss.Add(f.FullName);
                return ss;
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Accepts a DriveInfo (its root directory), a DirectoryInfo (as is) or a path string; any
        /// other type gives null, and an exception such as an invalid path string also gives null.
        /// </summary>
        public static DirectoryInfo GetDirectoryInfo(object aPath)
        {
            try
            {
                DirectoryInfo dir = null;
                if (aPath is DriveInfo)
                    dir = (aPath as DriveInfo).RootDirectory;
                if (aPath is DirectoryInfo)
                    dir = aPath as DirectoryInfo;
                if (aPath is string)
                    dir = new DirectoryInfo(aPath as string);
                return dir;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
