using System;
using System.Windows;

namespace PhotoManager
{
    /// <summary>
    /// The program's start: opens the main window, created from code.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            new App().Run(new MainWindow());
        }
    }
}
