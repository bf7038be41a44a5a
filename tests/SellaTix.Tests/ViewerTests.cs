/*
 * Tests the embeddable TIFF viewer control end to end: each test hosts it in a shown form, often
 * points imageSrc at a document served by DocServer on the loopback address, and waits with
 * Ui.WaitFor for thumbnails and the page image. Checks cover the status texts of a download,
 * clicking a thumbnail, rotating and zooming through the control's scripting methods, retries for
 * a missing document or a server that is down or late, clipboard clearing, the safety and
 * client-site answers, and the temp folder set up on start. Several waits take the status bar
 * showing Title as the end of a load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Atalasoft.Annotate.UI;
using Atalasoft.Imaging.WinControls;
using BTAtalaSoftImageUtilitiesLite;
using Infragistics.Win.UltraWinStatusBar;
using Xunit;

namespace SellaTix.Tests
{
    public class ViewerTests
    {
        /// <summary>
        /// Status bar text expected once a load or the start-up has finished.
        /// </summary>
        public const string Title = "Peltefen Image Plugin 3.03";

        /// <summary>A page hosting the control, shown, so that the control has loaded.</summary>
        public static TifViewer Show()
        {
            Form page = new Form();
            page.Size = new System.Drawing.Size(1000, 700);
            TifViewer viewer = new TifViewer();
            viewer.Dock = DockStyle.Fill;
            page.Controls.Add(viewer);
            page.Show();
            // A short pump lets the control finish its load handling before the test uses it.
            Ui.Pump(50);
            return viewer;
        }

        /// <summary>Shows the 3-page document (page widths 120, 128, 136) served at /doc.tif.</summary>
        public static TifViewer ShowDocument(DocServer server)
        {
            TifViewer viewer = Show();
            viewer.imageSrc = server.Url("/doc.tif");
            // Loaded means three thumbnails plus an image in the page viewer; WaitFor gives up
            // after 15 seconds and the assert then fails.
            Assert.True(Ui.WaitFor(() => Ui.Find<ThumbnailView>(viewer).Items.Count == 3 && Ui.Find<AnnotateViewer>(viewer).Image != null));
            return viewer;
        }

        public static DocServer Documents()
        {
            // Three pages of widths 120, 128 and 136 let the tests tell pages apart by width.
            string path = TestTiff.Write(TestTiff.Folder() + "doc.tif", 120, 128, 136);
            return new DocServer().Serve("/doc.tif", File.ReadAllBytes(path)).Start();
        }

        [Fact]
        public void ImageSrcDownloadsAndShowsTheDocument()
        {
            Ui.Run(() =>
            {
                using (DocServer server = Documents())
                {
                    TifViewer viewer = Show();
                    UltraStatusBar status = Ui.Find<UltraStatusBar>(viewer);
                    List<string> shown = new List<string>();
                    // Records each status text, so passing states such as the download message can
                    // be checked afterwards.
                    status.TextChanged += delegate { shown.Add(status.Text); };

                    viewer.imageSrc = server.Url("/doc.tif");

                    ThumbnailView tnv = Ui.Find<ThumbnailView>(viewer);
                    // Waits for all three thumbnails and for the status to return to Title; the
                    // first page, 120 wide, is shown.
                    Assert.True(Ui.WaitFor(() => tnv.Items.Count == 3 && status.Text == Title));
                    Assert.True(tnv.Visible);
                    Assert.Equal(120, Ui.Find<AnnotateViewer>(viewer).Image.Width);
                    BTAtalasoftImageToolBar toolbar = Ui.Find<BTAtalasoftImageToolBar>(viewer);
                    Assert.True(toolbar.ToolbarEnabled && toolbar.ToolbarVisible);
                    Assert.Contains(shown, s => s.Contains("Downloaded"));

                    // Setting imageSrc again replaces the document with this two-page file, first
                    // page 200 wide.
                    server.Serve("/other.tif", File.ReadAllBytes(TestTiff.Write(TestTiff.Folder() + "other.tif", 200, 208)));
                    viewer.imageSrc = server.Url("/other.tif");
                    Assert.True(Ui.WaitFor(() => tnv.Items.Count == 2 && status.Text == Title));
                    Assert.Equal(200, Ui.Find<AnnotateViewer>(viewer).Image.Width);
                }
            });
        }

        [Fact]
        public void ClickingAThumbnailShowsItsPage()
        {
            Ui.Run(() =>
            {
                using (DocServer server = Documents())
                {
                    TifViewer viewer = ShowDocument(server);
                    ThumbnailView tnv = Ui.Find<ThumbnailView>(viewer);
                    // One thumbnail cell is taken as the thumbnail height plus 36 pixels, so y
                    // lands mid-way down the second cell, selecting page index 1, which is 128
                    // wide.
                    int cell = tnv.ThumbnailSize.Height + 36;

                    // Calling OnMouseDown by reflection acts as a left click at that point.
                    typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(tnv, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 40, cell + cell / 2, 0) });

                    Assert.Equal(128, Ui.Find<AnnotateViewer>(viewer).Image.Width);
                }
            });
        }

        [Fact]
        public void RotateRightAndLeftTurnTheShownPageInTheDownloadedFile()
        {
            Ui.Run(() =>
            {
                using (DocServer server = Documents())
                {
                    TifViewer viewer = ShowDocument(server);
                    // Path of the local downloaded copy; rotation writes to this file, not to the
                    // served bytes.
                    string file = Ui.Find<ThumbnailView>(viewer).Items[0].FilePath;

                    // rotateR turns the shown first page 90 degrees, making it 160 wide; rotateL
                    // then turns it back to 120.
                    viewer.rotateR();
                    Assert.Equal(new[] { TestTiff.Height, 128, 136 }, TestTiff.Read(file).Select(p => p.Width));
                    viewer.rotateL();
                    Assert.Equal(new[] { 120, 128, 136 }, TestTiff.Read(file).Select(p => p.Width));
                }
            });
        }

        [Fact]
        public void ZoomInAndOutStepFromTheFittedPage()
        {
            Ui.Run(() =>
            {
                using (DocServer server = Documents())
                {
                    TifViewer viewer = ShowDocument(server);
                    AnnotateViewer anv = Ui.Find<AnnotateViewer>(viewer);
                    // A loaded document starts fitted to width.
                    Assert.Equal(AutoZoomMode.FitToWidth, anv.AutoZoom);
                    double fitted = anv.Zoom;

                    viewer.zoomIn();
                    Assert.Equal(fitted + 0.1, anv.Zoom, 6);
                    // Two steps out from fitted plus 0.1 give fitted minus 0.1.
                    viewer.zoomOut();
                    viewer.zoomOut();
                    Assert.Equal(fitted - 0.1, anv.Zoom, 6);
                    Assert.Equal(AutoZoomMode.None, anv.AutoZoom);
                    // A hundred more steps out are expected to stop at 0.1.
                    for (int i = 0; i < 100; i++)
                    {
                        viewer.zoomOut();
                    }
                    Assert.Equal(0.1, anv.Zoom, 6);
                }
            });
        }

        [Fact]
        public void ADocumentThatIsNotThereOrAServerThatStaysDownEndsInTheSupportMessage()
        {
            Ui.Run(() =>
            {
                using (DocServer server = Documents())
                {
                    TifViewer viewer = Show();
                    UltraStatusBar status = Ui.Find<UltraStatusBar>(viewer);
                    int searches = 0;
                    status.TextChanged += delegate { searches += status.Text.EndsWith("Searching for the Document...") ? 1 : 0; };
                    // Only message boxes that appear after this count are checked.
                    int shown = Ui.Messages.Length;
                    // Even with three retries allowed, the test expects a 404 to be requested once
                    // and no searching status for a missing document.
                    viewer.maxRetries = 3;

                    viewer.imageSrc = server.Url("/missing.tif");

                    Assert.True(Ui.WaitFor(() => Ui.Messages.Skip(shown).Any(m => m.Contains("contact PelteFen support")) && status.Text == Title));
                    Assert.Equal(1, server.Requests("/missing.tif"));
                    Assert.Equal(0, searches);
                    Assert.Empty(Ui.Find<ThumbnailView>(viewer).Items);

                    shown = Ui.Messages.Length;
                    // A port where nothing listens: the connection fails, and the test expects
                    // exactly two searching messages before the support message.
                    viewer.imageSrc = "http://127.0.0.1:" + DocServer.FreePort() + "/doc.tif";
                    Assert.True(Ui.WaitFor(() => Ui.Messages.Skip(shown).Any(m => m.Contains("contact PelteFen support")) && status.Text == Title));
                    Assert.Equal(2, searches);
                }
            });
        }

        [Fact]
        public void AServerThatIsNotUpYetIsRetriedUntilTheDocumentLoads()
        {
            Ui.Run(() =>
            {
                string path = TestTiff.Write(TestTiff.Folder() + "doc.tif", 120, 128, 136);
                using (DocServer server = new DocServer().Serve("/doc.tif", File.ReadAllBytes(path)))
                {
                    TifViewer viewer = Show();
                    viewer.imageSrc = server.Url("/doc.tif");
                    // Half a second of pumping while nothing listens lets early attempts fail; the
                    // control must keep retrying and load once Start makes the server answer.
                    Ui.Pump(500);
                    server.Start();

                    Assert.True(Ui.WaitFor(() => Ui.Find<ThumbnailView>(viewer).Items.Count == 3));
                }
            });
        }

        [Fact]
        public void TheClipboardIsClearedOnlyOnceADownloadIsDone()
        {
            Ui.Run(() =>
            {
                using (DocServer server = Documents())
                {
                    TifViewer viewer = Show();
                    // Text copied before any download must survive 1.5 seconds of pumping.
                    Clipboard.SetText("copied");
                    Ui.Pump(1500);
                    Assert.True(Clipboard.ContainsText());

                    viewer.imageSrc = server.Url("/doc.tif");
                    Assert.True(Ui.WaitFor(() => Ui.Find<ThumbnailView>(viewer).Items.Count == 3));
                    // After a completed download, newly copied text is expected to be cleared
                    // within 3 seconds.
                    Clipboard.SetText("copied");
                    Assert.True(Ui.WaitFor(() => !Clipboard.ContainsText(), 3000));
                }
            });
        }

        [Fact]
        public void ThePageSetsPropertiesAndAsksForSafetyAndSiteAnswers()
        {
            Ui.Run(() =>
            {
                TifViewer viewer = Show();
                // Properties are set and read back through the interface a hosting page uses.
                ITifViewer page = viewer;
                page.allowPrint = true;
                page.overlayPrint = true;
                page.overlayView = true;
                page.debug = false;
                page.maxRetries = 4;
                page.version = "4.00";
                page.ShowPrintDialog = true;
                page.BTPrintScaleMode = PrintScaleMode.FitToMargins;

                Assert.True(page.allowPrint && page.overlayPrint && page.overlayView && !page.debug);
                Assert.Equal(4, page.maxRetries);
                Assert.Equal("4.00", page.version);
                // ShowPrintDialog is mirrored by the checkbox named checkBoxPrintDialog.
                Assert.True(Ui.Find<CheckBox>(viewer, "checkBoxPrintDialog").Checked);
                Assert.Equal(PrintScaleMode.FitToMargins, page.BTPrintScaleMode);

                Guid iid = Guid.Empty;
                int supported, enabled;
                // With an empty interface id the call returns 0 and reports 3 for both supported
                // and enabled options.
                Assert.Equal(0, ((IObjectSafety)viewer).GetInterfaceSafetyOptions(ref iid, out supported, out enabled));
                Assert.Equal(3, supported);
                Assert.Equal(3, enabled);
                IOleContainer container;
                IOleClientSite site = viewer;
                // GetContainer is expected to return this code with a null container, while
                // ShowObject returns 0.
                Assert.Equal(unchecked((int)0x80004001), site.GetContainer(out container));
                Assert.Null(container);
                Assert.Equal(0, site.ShowObject());
            });
        }

        [Fact]
        public void StartCreatesOrEmptiesTheTempFolderAfterTheLicenceMessage()
        {
            Ui.Run(() =>
            {
                string temp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Peltefen Inc", "Peltefen Image Plugin", "SellaTixTemp");
                // Deleting the folder first lets the test show that the first Show creates it.
                if (Directory.Exists(temp))
                {
                    Directory.Delete(temp, true);
                }

                TifViewer viewer = Show();
                Assert.True(Directory.Exists(temp));
                File.WriteAllText(Path.Combine(temp, "left.tif"), "from the last start");
                // Starting a second control empties the folder again, removing the leftover file.
                Show();

                Assert.Empty(Directory.GetFiles(temp));
                // Start also shows a message box whose text contains Static Constructor, which
                // Ui's closer thread records and closes.
                Assert.Contains(Ui.Messages, m => m.Contains("Static Constructor"));
                Assert.Equal(Title, Ui.Find<UltraStatusBar>(viewer).Text);

                int handleEvents = 0;
                viewer.HandleDestroyed += delegate { handleEvents++; };
                viewer.HandleCreated += delegate { handleEvents++; };
                // RecreateHandle destroys and recreates the window; each step raises its event
                // once, giving two.
                typeof(Control).GetMethod("RecreateHandle", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(viewer, null);
                Assert.Equal(2, handleEvents);
            });
        }
    }
}
