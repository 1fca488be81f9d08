/*
 * Shows the about box, which labels the running assembly's version and closes when its OK button
 * is pressed.
 */
using System.Reflection;
using System.Windows;

namespace PhotoManager
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            versionLbl.Content = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            // Close ends only this window, so the main window stays open.
            Close();
        }
    }
}
