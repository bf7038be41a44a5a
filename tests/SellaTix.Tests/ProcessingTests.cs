/*
 * Exercises the static image-processing helpers: the filter catalogue and its command factory,
 * saving filters to disk and reading them back, rotating a viewer page or an image, turning
 * alternate pages 180 degrees, dropping blank pages, and running a filter chain over every page.
 * Each test builds its input with TestTiff, whose pages are 160 rows high and carry a dark band
 * near the top. It then reads the output back through TestTiff to check widths, heights, bit depth
 * and where the band sits. Four of the six tests run their bodies through Ui.Run, on its single
 * WinForms thread.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Atalasoft.Annotate.UI;
using Atalasoft.Imaging.ImageProcessing.Color;
using Atalasoft.Imaging.ImageProcessing.Transforms;
using BTAtalaSoftImageUtilitiesLite;
using Xunit;
using Filter = BTAtalaSoftImageUtilitiesLite.BTAtalaSoftImageProcessingUtilities.BTAtalasoftImageFilterInfo;
using Proc = BTAtalaSoftImageUtilitiesLite.BTAtalaSoftImageProcessingUtilities;

namespace SellaTix.Tests
{
    public class ProcessingTests
    {
        [Fact]
        public void AvailableImageFiltersNameDescribeAndCreateEachCommand()
        {
            List<Filter> filters = Proc.AvailableImageFilters;

            // The catalogue must hold 17 distinct names; adding a filter or repeating a name
            // changes this count.
            Assert.Equal(17, filters.Select(f => f.Name).Distinct().Count());
            Assert.All(filters, f => Assert.False(string.IsNullOrEmpty(f.Description)));
            // Each entry's stored command must be of the type the factory builds for its name, so
            // the catalogue and BTCreateImageCommand stay in step.
            Assert.All(filters, f => Assert.Equal(Proc.BTCreateImageCommand(f.Name).GetType(), f.FilterCommand.GetType()));
            // Clone is expected to share the command instance, not copy it.
            Assert.All(filters, f => Assert.Same(f.FilterCommand, f.Clone().FilterCommand));
            Assert.IsType<DynamicThresholdCommand>(Proc.BTCreateImageCommand("Threshold"));
            // An unknown name yields null from the factory rather than an exception.
            Assert.Null(Proc.BTCreateImageCommand("Sharpen"));
            Assert.True(Proc.BTCheckImageFilterExists("Deskew", filters));
            Assert.False(Proc.BTCheckImageFilterExists("Sharpen", filters));
            // A null list counts as not containing the filter.
            Assert.False(Proc.BTCheckImageFilterExists("Deskew", null));
        }

        [Fact]
        public void SavedFiltersAreReadBackAndWinOverNewCommands()
        {
            // BTSaveImageFilters writes under this folder beside the executable; the finally block
            // deletes it so a saved filter does not carry over into later runs.
            string folder = Path.Combine(Application.StartupPath, "AtalasoftFilterConfiguration");
            try
            {
                string dir = TestTiff.Folder();
                string path = TestTiff.Write(dir + "doc.tif", 120);
                ListBox list = new ListBox();
                list.Items.Add(new Filter { Name = "Rotation", DisplayName = "Rotation", FilterCommand = new RotateCommand(90) });

                Proc.BTSaveImageFilters(list.Items);
                // Names are colon separated and the result keeps their order; Rotation comes from
                // the file just saved, while Threshold, never saved, is built fresh by the
                // factory.
                List<Filter> filters = Proc.BTGetSavedImageFilters("Rotation:Threshold");

                Assert.True(File.Exists(Path.Combine(folder, "Rotation.bin")));
                Assert.Equal(new[] { "Rotation", "Threshold" }, filters.Select(f => f.Name));
                Assert.IsType<DynamicThresholdCommand>(filters[1].FilterCommand);
                // Only the saved rotation is applied: a 90 degree turn of the 120 by 160 page
                // makes it 160 wide.
                string turned = Proc.BTAtalasoftApplyImageProcessingCommand(path, filters.Take(1).ToList(), dir);
                Assert.Equal(TestTiff.Height, TestTiff.Read(turned)[0].Width);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ProcessImageRotationTurnsTheViewersPageAndAnImage()
        {
            Ui.Run(() =>
            {
                string path = TestTiff.Write(TestTiff.Folder() + "doc.tif", 120);
                AnnotateViewer anv = new AnnotateViewer();
                anv.Open(path, 0);

                // Turning the viewer's page 90 degrees swaps its sides, so 120 wide becomes 160
                // wide; the overload that takes an image then turns it back and returns a 120 wide
                // result.
                Proc.BTProcessImageRotation(anv, new RotateCommand(90));
                Assert.Equal(TestTiff.Height, anv.Image.Width);
                Assert.Equal(120, Proc.BTProcessImageRotation(anv.Image, new RotateCommand(-90)).Width);
            });
        }

        /// <summary>
        /// pagesToRotate 0 turns all three pages, 1 the first and third, 2 only the second; a
        /// turned page has its dark band near the bottom instead of the top.
        /// </summary>
        [Theory]
        [InlineData(0, new[] { true, true, true })]
        [InlineData(1, new[] { true, false, true })]
        [InlineData(2, new[] { false, true, false })]
        public void ScanRotateImage180TurnsAllOddOrEvenPages(int pagesToRotate, bool[] turned)
        {
            Ui.Run(() =>
            {
                string dir = TestTiff.Folder();
                string path = TestTiff.Write(dir + "doc.tif", 120, 128, 136);

                string output = Proc.BTAtalasoftScanRotateImage180(path, dir, pagesToRotate);

                List<Page> pages = TestTiff.Read(output);
                Assert.Equal(turned, pages.Select(p => p.BottomDark));
                Assert.Equal(turned.Select(t => !t), pages.Select(p => p.TopDark));
            });
        }

        [Fact]
        public void RemoveBlankPagesKeepsOnlyPagesWithContent()
        {
            Ui.Run(() =>
            {
                string dir = TestTiff.Folder();
                // A negative width writes a blank page, so of 120, 128 and 136 only the two pages
                // with content should remain.
                string path = TestTiff.Write(dir + "doc.tif", 120, -128, 136);
                string full = TestTiff.Write(dir + "full.tif", 120, 128);

                Assert.Equal(new[] { 120, 136 }, TestTiff.Read(Proc.BTRemoveBlankPages(path, dir)).Select(p => p.Width));
                // A file without a blank page keeps both of its pages.
                Assert.Equal(2, TestTiff.Read(Proc.BTRemoveBlankPages(full, dir)).Count);
            });
        }

        [Fact]
        public void ApplyImageProcessingCommandAppliesEveryFilterToEveryPage()
        {
            Ui.Run(() =>
            {
                string dir = TestTiff.Folder();
                string path = TestTiff.Write(dir + "doc.tif", 120, 128);

                // Threshold makes the pages 1 bit; the margin crop cuts the white border around
                // the band, so 120 becomes 100, 128 becomes 108, and 160 rows become the 40 rows
                // 10 to 49.
                string output = Proc.BTAtalasoftApplyImageProcessingCommand(path, Proc.BTGetSavedImageFilters("Threshold:White Margin Crop"), dir);

                List<Page> pages = TestTiff.Read(output);
                Assert.Equal(new[] { 100, 108 }, pages.Select(p => p.Width));
                Assert.All(pages, p => Assert.Equal(40, p.Height));
                Assert.All(pages, p => Assert.Equal(1, p.BitsPerSample));
            });
        }
    }
}
