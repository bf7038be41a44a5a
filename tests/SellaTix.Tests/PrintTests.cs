/*
 * Prints through TifViewer and checks the files that reach the printer's job folder. Each test
 * first takes a snapshot of the job-* files and then waits until enough new ones appear, so jobs
 * left by earlier runs are never counted. PostScript jobs are checked through their DSC comments:
 * each %%Page: line counts as one page, and the %%PageBoundingBox widths tell a drawn page from an
 * empty one. A PDF is expected to arrive unchanged.
 */
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Atalasoft.Annotate.UI;
using Infragistics.Win.UltraWinStatusBar;
using Xunit;

namespace SellaTix.Tests
{
    /// <summary>Prints to the printer stand-in, which saves each job in its folder.</summary>
    public class PrintTests
    {
        private const string Jobs = "/var/spool/sellatix-printer";

        private static string[] JobFiles()
        {
            return Directory.GetFiles(Jobs, "job-*");
        }

        /// <summary>The jobs that reach the printer after the given ones, once there are as many as expected.</summary>
        private static string[] NewJobs(string[] before, int expected)
        {
            string[] added = null;
            // Because added is assigned inside the condition, the list from the last check is what
            // gets returned. If fewer jobs than expected ever appear, the callers' count and
            // Single assertions fail on that shorter list.
            Ui.WaitFor(() => (added = JobFiles().Except(before).ToArray()).Length >= expected);
            return added;
        }

        private static int PrintedPages(string job)
        {
            // Multiline lets ^ match at the start of every line, so each %%Page: comment, which
            // appears once per page, is counted.
            return Regex.Matches(File.ReadAllText(job), "^%%Page:", RegexOptions.Multiline).Count;
        }

        /// <summary>True when every page's drawn content is wider than half the paper; a blank page has next to none.</summary>
        private static bool EveryPageShowsTheImage(string job)
        {
            // Captures the left x and right x of each page's bounding box. For example, "36 100
            // 576 700" gives 576 - 36 = 540, which passes the 300 threshold. A job with no
            // bounding boxes at all fails through the Count > 0 check.
            MatchCollection boxes = Regex.Matches(File.ReadAllText(job), @"^%%PageBoundingBox: (-?\d+) -?\d+ (-?\d+)", RegexOptions.Multiline);
            return boxes.Count > 0 && boxes.Cast<Match>().All(m => int.Parse(m.Groups[2].Value) - int.Parse(m.Groups[1].Value) > 300);
        }

        [Fact]
        public void PrintCartShowsTheInstalledPrintersWithTheDefaultSelected()
        {
            Ui.Run(() =>
            {
                TifViewer viewer = ViewerTests.Show();

                viewer.doPrintCart("http://127.0.0.1:9/list", "http://127.0.0.1:9/done");

                ComboBox printers = Ui.Find<ComboBox>(viewer, "comboBoxPrinters");
                Assert.True(printers.Visible && Ui.Find<Button>(viewer, "buttonContinue").Visible && Ui.Find<CheckBox>(viewer, "checkBoxPrintDialog").Visible);
                Assert.Equal(PrinterSettings.InstalledPrinters.Cast<string>(), printers.Items.Cast<string>());
                // The default printer is read from a new PrinterSettings, whose PrinterName holds
                // the default.
                Assert.Equal(new PrinterSettings().PrinterName, printers.SelectedItem);
            });
        }

        [Fact]
        public void ContinuePrintsTheRetrievedTifsAndPdfsToTheChosenPrinter()
        {
            Ui.Run(() =>
            {
                string tif = TestTiff.Write(TestTiff.Folder() + "doc.tif", 120, 128);
                byte[] pdf = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(typeof(PrintTests).Assembly.Location), "listing.pdf"));
                using (DocServer server = new DocServer().Serve("/doc.tif", File.ReadAllBytes(tif)).Serve("/listing.pdf", pdf).Start())
                {
                    TifViewer viewer = ViewerTests.Show();
                    UltraStatusBar status = Ui.Find<UltraStatusBar>(viewer);
                    List<string> shown = new List<string>();
                    // The status text is reset to the title once printing ends, so every text it
                    // passes through is recorded here for the check on "Printing Complete.".
                    status.TextChanged += delegate { shown.Add(status.Text); };
                    viewer.doPrintCart(server.Url("/list"), server.Url("/done"));
                    Button continueButton = Ui.Find<Button>(viewer, "buttonContinue");
                    string[] before = JobFiles();

                    continueButton.PerformClick();
                    // After Continue is pressed, resizing the parent must keep the button centred
                    // in its container, and the button must stay disabled while the documents
                    // print.
                    viewer.Parent.Size = new System.Drawing.Size(900, 640);
                    Assert.Equal((continueButton.Parent.Width - continueButton.Width) / 2, continueButton.Left);
                    Assert.False(continueButton.Enabled);
                    // Entries are separated by ';' and each one is a URL and a number joined by
                    // ','. Here that means the TIFF with 1 and the PDF with 0.
                    viewer.BTPrintRetrievedDocuments(server.Url("/doc.tif") + ",1;" + server.Url("/listing.pdf") + ",0;");

                    string[] jobs = NewJobs(before, 2);
                    Assert.True(Ui.WaitFor(() => status.Text == ViewerTests.Title));
                    Assert.Contains(shown, s => s.EndsWith("Printing Complete."));
                    Assert.Equal(2, jobs.Length);
                    // The two-page TIFF must arrive as one PostScript job holding both pages, each
                    // of them drawn. The PDF job must match the served bytes exactly.
                    Assert.Equal(2, PrintedPages(jobs.Single(j => j.EndsWith(".ps"))));
                    Assert.True(EveryPageShowsTheImage(jobs.Single(j => j.EndsWith(".ps"))));
                    Assert.Equal(pdf, File.ReadAllBytes(jobs.Single(j => j.EndsWith(".pdf"))));
                }
            });
        }

        [Fact]
        public void PrintTifEnlargesPageNumberAnnotationsToTheTopRightAndPrintsEveryPage()
        {
            Ui.Run(() =>
            {
                string tif = TestTiff.Write(TestTiff.Folder() + "doc.tif", 120, 300);
                TestTiff.Annotate(tif, 1, "Bk 12 Pg 3", 10);
                TifViewer viewer = ViewerTests.Show();
                viewer.doLoadPrinters(-1, "");
                string[] before = JobFiles();

                Assert.True(viewer.PrintTIF(tif));

                TextAnnotation text = TestTiff.Annotations(tif, 1).Items.OfType<TextAnnotation>().Single();
                // Printing rewrites the annotation saved on page 1 of the file: the font becomes
                // size 14, and the text is placed 25 down with its right edge 20 in from the right
                // of the 300-wide page. For example, text 100 wide must start at x = 300 - 120 =
                // 180.
                Assert.Equal(14, text.Font.Size);
                Assert.Equal(300 - (text.Size.Width + 20), text.Location.X);
                Assert.Equal(25, text.Location.Y);
                string job = NewJobs(before, 1).Single();
                Assert.Equal(2, PrintedPages(job));
                Assert.True(EveryPageShowsTheImage(job));
            });
        }
    }
}
