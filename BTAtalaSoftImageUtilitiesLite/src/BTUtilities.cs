using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using NLog;

namespace BTUtilityComponents
{
    public class BTUtilities
    {
        public enum BTOSVersion
        {
            Other,
            Windows81,
            Windows10
        }

        /// <summary>
        /// Caption of every message box the components show.
        /// </summary>
        public static string ApplicationTitle { get; set; }

        public static DialogResult BTMessageBox(string sMessage, MessageBoxButtons buttons)
        {
            return MessageBox.Show(sMessage, ApplicationTitle, buttons);
        }

        public static void BTCopyTemporaryFile(string sSourceFile, string sDestinationFile)
        {
            File.Copy(sSourceFile, sDestinationFile, true);
        }

        public static BTOSVersion BTGetOSVersion()
        {
            OperatingSystem os = Environment.OSVersion;
            if (os.Platform == PlatformID.Win32NT && os.Version.Major == 10)
            {
                return BTOSVersion.Windows10;
            }
            if (os.Platform == PlatformID.Win32NT && os.Version.Major == 6 && os.Version.Minor == 3)
            {
                return BTOSVersion.Windows81;
            }
            return BTOSVersion.Other;
        }
    }

    public class BTLog
    {
        public static readonly Logger BTLogInstance = LogManager.GetLogger("BTLog");
    }

    public static class BTControlExtensions
    {
        /// <summary>
        /// True when the control, or a control that holds it, is being edited in a designer.
        /// </summary>
        public static bool IsInDesignMode(this Control control)
        {
            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return true;
            }
            for (Control c = control; c != null; c = c.Parent)
            {
                if (c.Site != null && c.Site.DesignMode)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
