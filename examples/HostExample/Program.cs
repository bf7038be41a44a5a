// Plays the part of the web page that hosts the TifViewer control, and no more: it creates the
// control in a window, then either sets imageSrc or calls doPrintCart.
//   HostExample.exe <url>                         shows the TIFF at <url>
//   HostExample.exe printcart <listUrl> <confirmUrl>   opens the print cart
using System;
using System.Windows.Forms;
using SellaTix;

namespace HostExample
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Form page = new Form();
            page.Text = "SellaTix host example";
            page.Size = new System.Drawing.Size(1000, 700);
            TifViewer viewer = new TifViewer();
            viewer.Dock = DockStyle.Fill;
            page.Controls.Add(viewer);
            page.Shown += delegate
            {
                if (args.Length == 3 && args[0] == "printcart")
                {
                    viewer.doPrintCart(args[1], args[2]);
                }
                else if (args.Length == 1)
                {
                    viewer.imageSrc = args[0];
                }
                else
                {
                    Console.Error.WriteLine("Usage: HostExample.exe <url> | printcart <listUrl> <confirmUrl>");
                }
            };
            Application.Run(page);
        }
    }
}
