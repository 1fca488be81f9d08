using System;
using System.Windows;
using NLog;

namespace WpfGameLib
{
    public static class WglUtility
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Runs a screen action; an exception is logged with the method name and shown in a
        /// message box naming the control, and is not rethrown.
        /// </summary>
        public static void ButtonActionExceptionLogging(Action aAction, string aMethodName, string aControlName)
        {
            try
            {
                aAction();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "{0} got exception", aMethodName);
                MessageBox.Show(aControlName + " got exception: " + ex.Message, "Error");
            }
        }
    }
}
