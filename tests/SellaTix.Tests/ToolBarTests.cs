/*
 * Drives the image toolbar inside a real form: Host builds an 800 by 600 window holding a viewer,
 * a thumbnail strip and the toolbar wired to both, shows it and loads one TIFF into each view.
 * Tests find strip items by their text, click them through ToolStrip's protected OnItemClicked,
 * and check zoom state, the checked zoom menu item, raised events and the page widths in the file
 * on disk. Rotation checks rely on TestTiff pages being 160 rows, so a page turned 90 degrees
 * reads back 160 wide. All four tests run inside Ui.Run.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Atalasoft.Annotate.UI;
using Atalasoft.Imaging.WinControls;
using BTAtalaSoftImageUtilitiesLite;
using Xunit;

namespace SellaTix.Tests
{
    public class ToolBarTests
    {
        private static BTAtalasoftImageToolBar Host(string path, out AnnotateViewer anv, out ThumbnailView tnv)
        {
            Form form = new Form();
            form.Size = new System.Drawing.Size(800, 600);
            anv = new AnnotateViewer();
            anv.Dock = DockStyle.Fill;
            tnv = new ThumbnailView();
            tnv.Dock = DockStyle.Left;
            BTAtalasoftImageToolBar toolbar = new BTAtalasoftImageToolBar();
            toolbar.Dock = DockStyle.Top;
            form.Controls.Add(anv);
            form.Controls.Add(tnv);
            form.Controls.Add(toolbar);
            toolbar.BTAnnotationViewer = anv;
            toolbar.BTThumbnailViewer = tnv;
            // The toolbar acts on these two viewers and writes its temporary files in a fresh
            // folder.
            toolbar.BTSystemTempPath = TestTiff.Folder();
            toolbar.ToolbarEnabled = true;
            toolbar.ToolbarVisible = true;
            form.Show();
            // Both views load the same file; the annotation viewer shows page 0.
            BTAtalaSoftImageUtilities.BTAtalasoftLoadImageFile(tnv, path);
            anv.Open(path, 0);
            return toolbar;
        }

        private static ToolStripItem Item(BTAtalasoftImageToolBar toolbar, string text)
        {
            // The toolbar's first child must be its ToolStrip; First throws if no item has the
            // text.
            ToolStrip strip = (ToolStrip)toolbar.Controls[0];
            return strip.Items.Cast<ToolStripItem>().First(i => i.Text == text);
        }

        /// <summary>Clicks a button of the strip as the mouse does (Mono's PerformClick does not tell the strip).</summary>
        private static void Click(BTAtalasoftImageToolBar toolbar, string text)
        {
            MethodInfo onItemClicked = typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.Instance | BindingFlags.NonPublic);
            onItemClicked.Invoke(toolbar.Controls[0], new object[] { new ToolStripItemClickedEventArgs(Item(toolbar, text)) });
        }

        private static ToolStripMenuItem[] ZoomMenu(BTAtalasoftImageToolBar toolbar)
        {
            // Every drop-down item of the zoom button must be a menu item, or Cast throws.
            return ((ToolStripDropDownButton)Item(toolbar, "Zoom Mode:")).DropDownItems.Cast<ToolStripMenuItem>().ToArray();
        }

        [Fact]
        public void ZoomModeMenuChecksOneItemAndTellsTheHost()
        {
            Ui.Run(() =>
            {
                AnnotateViewer anv;
                ThumbnailView tnv;
                BTAtalasoftImageToolBar toolbar = Host(TestTiff.Write(TestTiff.Folder() + "doc.tif", 120), out anv, out tnv);
                int changes = 0;
                toolbar.ImageZoomModeChanged += delegate { changes++; };

                // SetZoom and the menu click each raise ImageZoomModeChanged once, giving two
                // changes.
                toolbar.SetZoom(AutoZoomMode.BestFit);
                ZoomMenu(toolbar).First(m => m.Text == "Fit to Height").PerformClick();

                Assert.Equal(2, changes);
                Assert.Equal(AutoZoomMode.FitToHeight, toolbar.BTCurrentZoomMode);
                Assert.Equal(AutoZoomMode.FitToHeight, anv.AutoZoom);
                // Exactly one zoom item stays checked.
                Assert.Equal(new[] { "Fit to Height" }, ZoomMenu(toolbar).Where(m => m.Checked).Select(m => m.Text));
            });
        }

        [Fact]
        public void ZoomInAndOutStepFromTheFittedFactor()
        {
            Ui.Run(() =>
            {
                AnnotateViewer anv;
                ThumbnailView tnv;
                BTAtalasoftImageToolBar toolbar = Host(TestTiff.Write(TestTiff.Folder() + "doc.tif", 120), out anv, out tnv);
                toolbar.SetZoom(AutoZoomMode.FitToWidth);
                // The fitted factor depends on the window size, so the steps are checked relative
                // to it.
                double fitted = anv.Zoom;

                Click(toolbar, "Zoom In");
                // Zoom In adds 0.1 to the fitted factor and leaves the auto zoom mode at None.
                Assert.Equal(fitted + 0.1, anv.Zoom, 6);
                Assert.Equal(AutoZoomMode.None, toolbar.BTCurrentZoomMode);
                Assert.Equal(new[] { "None" }, ZoomMenu(toolbar).Where(m => m.Checked).Select(m => m.Text));

                toolbar.SetZoom(AutoZoomMode.FitToWidth);
                Click(toolbar, "Zoom Out");
                Assert.Equal(fitted - 0.1, anv.Zoom, 6);
                // A hundred more steps would pass zero; zoom is expected to stop at 0.1.
                for (int i = 0; i < 100; i++)
                {
                    Click(toolbar, "Zoom Out");
                }
                Assert.Equal(0.1, anv.Zoom, 6);
            });
        }

        [Fact]
        public void RotateRightTurnsTheSelectedPageInItsFile()
        {
            Ui.Run(() =>
            {
                string path = TestTiff.Write(TestTiff.Folder() + "doc.tif", 120, 128, 136);
                AnnotateViewer anv;
                ThumbnailView tnv;
                BTAtalasoftImageToolBar toolbar = Host(path, out anv, out tnv);
                int changed = 0;
                toolbar.ImageChanged += delegate { changed++; };
                // Selecting the second thumbnail makes page index 1 the target.
                tnv.Items[1].Selected = true;

                Click(toolbar, "Rotate Right");

                // Only the middle page turns 90 degrees, so its width becomes 160 while 120 and
                // 136 stay.
                Assert.Equal(new[] { 120, TestTiff.Height, 136 }, TestTiff.Read(path).Select(p => p.Width));
                Assert.Equal(1, changed);
                // The viewer ends up showing the turned page, 160 wide.
                Assert.Equal(TestTiff.Height, anv.Image.Width);
            });
        }

        [Fact]
        public void RotationTurnsNothingWithoutASelectionAndEveryPageForAnotherOption()
        {
            Ui.Run(() =>
            {
                string path = TestTiff.Write(TestTiff.Folder() + "doc.tif", 120, 128);
                AnnotateViewer anv;
                ThumbnailView tnv;
                BTAtalasoftImageToolBar toolbar = Host(path, out anv, out tnv);
                int changed = 0;
                toolbar.ImageChanged += delegate { changed++; };

                // With the default option and no thumbnail selected, nothing turns and
                // ImageChanged is not raised.
                Click(toolbar, "Rotate Left");
                Assert.Equal(new[] { 120, 128 }, TestTiff.Read(path).Select(p => p.Width));
                Assert.Equal(0, changed);

                // Option 1 turns every page, and ImageChanged is raised once for the whole file.
                toolbar.RotationOption = 1;
                Click(toolbar, "Rotate Left");
                Assert.Equal(new[] { TestTiff.Height, TestTiff.Height }, TestTiff.Read(path).Select(p => p.Width));
                Assert.Equal(1, changed);
            });
        }
    }
}
