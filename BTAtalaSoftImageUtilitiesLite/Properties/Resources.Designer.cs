namespace BTAtalaSoftUtilities.Properties
{
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the images in Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("BTAtalaSoftUtilities.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static Bitmap ControlInteractiveButton { get { return (Bitmap)ResourceManager.GetObject("ControlInteractiveButton", Culture); } }

        internal static Bitmap RectangleSelection { get { return (Bitmap)ResourceManager.GetObject("RectangleSelection", Culture); } }

        internal static Bitmap Zoom_Out { get { return (Bitmap)ResourceManager.GetObject("Zoom_Out", Culture); } }

        internal static Bitmap Zoom_In { get { return (Bitmap)ResourceManager.GetObject("Zoom_In", Culture); } }
    }
}
