using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace WpfGameLib
{
    public static class WindowsUtility
    {
        /// <summary>
        /// The picture's size in pixels, or null for a null path or a file that can't be decoded
        /// as an image.
        /// </summary>
        public static Size? GetImageSize(string aPath)
        {
            if (aPath == null)
                return null;
            try
            {
                using (FileStream fs = new FileStream(aPath, FileMode.Open, FileAccess.Read))
                {
                    var bf = BitmapFrame.Create(fs, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                    return new Size(bf.PixelWidth, bf.PixelHeight);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
