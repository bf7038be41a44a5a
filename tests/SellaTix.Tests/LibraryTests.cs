/*
 * Runs the static helpers of BTAtalaSoftImageUtilities (aliased Lib) and BTRemoveBlankPages
 * against small multipage TIFFs that each test writes into its own folder, with every test body
 * passed to Ui.Run. Pages are told apart by width: TestTiff.Write takes one width per page, as the
 * width assertions show, and Widths reads them back in page order. A list of widths therefore
 * checks both which pages a file holds and their order. The thumbnail view and both annotation
 * viewers are created directly, with no form, and inspected after each call.
 */
using System.IO;
using System.Linq;
using Atalasoft.Annotate.UI;
using Atalasoft.Imaging;
using Atalasoft.Imaging.WinControls;
using BitMiracle.LibTiff.Classic;
using BTAtalaSoftImageUtilitiesLite;
using Xunit;
using Lib = BTAtalaSoftImageUtilitiesLite.BTAtalaSoftImageUtilities;

namespace SellaTix.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Gives the page widths of a file in page order. Because the tests give their source pages
        /// distinct widths, a merged, reordered or edited file can be checked against a plain list,
        /// for example 120, 200, 136.
        /// </summary>
        private static int[] Widths(string path)
        {
            return TestTiff.Read(path).Select(p => p.Width).ToArray();
        }

        [Fact]
        public void GetSingleImageFromFileReadsThePage()
        {
            Ui.Run(() =>
            {
                string path = TestTiff.Write(TestTiff.Folder() + "doc.tif", 120, 128, 136);
                // Page indexes are zero-based, so index 1 is the second of the three pages, the
                // one 128 wide.
                Assert.Equal(128, Lib.BTAtalasoftGetSingleImageFromFile(path, 1).Width);
            });
        }

        [Fact]
        public void MissingNonTiffOrPastTheLastPageGivesNothingWithoutAnError()
        {
            Ui.Run(() =>
            {
                string dir = TestTiff.Folder();
                string path = TestTiff.Write(dir + "doc.tif", 120, 128, 136);
                File.WriteAllText(dir + "note.tif", "not an image");
                // Takes the count of Ui.Messages before the failing calls, so the last assertion
                // proves that none of them added an entry.
                int shown = Ui.Messages.Length;
                ThumbnailView tnv = new ThumbnailView();

                Assert.Null(Lib.BTAtalasoftGetSingleImageFromFile(dir + "missing.tif", 0));
                Assert.Null(Lib.BTAtalasoftGetSingleImageFromFile(dir + "note.tif", 0));
                // Index 3 is one past the last page of a three-page file.
                Assert.Null(Lib.BTAtalasoftGetSingleImageFromFile(path, 3));
                Assert.False(Lib.BTAtalasoftLoadImageFile(tnv, dir + "note.tif"));
                Assert.Empty(tnv.Items);
                // A source that does not exist gives an empty string rather than a path.
                Assert.Equal(string.Empty, BTAtalaSoftImageProcessingUtilities.BTRemoveBlankPages(dir + "missing.tif", dir));
                Assert.Equal(shown, Ui.Messages.Length);
            });
        }

        [Fact]
        public void LoadImageFileAddsAThumbnailPerPage()
        {
            Ui.Run(() =>
            {
                string path = TestTiff.Write(TestTiff.Folder() + "doc.tif", 120, 128, 136);
                ThumbnailView tnv = new ThumbnailView();
                Assert.True(Lib.BTAtalasoftLoadImageFile(tnv, path));
                Assert.Equal(new[] { 0, 1, 2 }, tnv.Items.Select(t => t.FrameIndex));
                Assert.All(tnv.Items, t => Assert.Equal(path, t.FilePath));
            });
        }

        [Fact]
        public void LoadMultipleImageFilesMergesThemIntoOneTempFile()
        {
            Ui.Run(() =>
            {
                string dir = TestTiff.Folder();
                string a = TestTiff.Write(dir + "a.tif", 120, 128);
                string b = TestTiff.Write(dir + "b.tif", 136, 144, 152);
                ThumbnailView tnv = new ThumbnailView();

                // The second argument is a comma-separated list of paths, and dir is where the
                // merged file goes. The view then holds one thumbnail per page, all pointing at a
                // single new file whose name starts with the method name. Its frames are
                // renumbered 0 to 4 across both sources, with a's pages first.
                Assert.True(Lib.BTAtalasoftLoadMultipleImageFiles(tnv, a + "," + b, false, dir));

                string merged = tnv.Items[0].FilePath;
                Assert.StartsWith(dir + "BTAtalasoftLoadMultipleImageFiles", merged);
                Assert.Equal(new[] { 0, 1, 2, 3, 4 }, tnv.Items.Select(t => t.FrameIndex));
                Assert.Equal(new[] { 120, 128, 136, 144, 152 }, Widths(merged));
            });
        }

        [Fact]
        public void DocumentAnnotationViewerGetsEveryPagesAnnotations()
        {
            Ui.Run(() =>
            {
                string dir = TestTiff.Folder();
                string path = TestTiff.Write(dir + "doc.tif", 120, 128);
                TestTiff.Annotate(path, 0, "Cover", 10);
                TestTiff.Annotate(path, 1, "Bk 12 Pg 3", 10);
                DocumentAnnotationViewer danv = new DocumentAnnotationViewer();
                Lib.BTInitializeAtalasoftDocumentAnnotationViewer(danv);

                Assert.True(Lib.BTAtalasoftLoadMultipleImageFilesDocAnnView(danv, path, false, dir, true));

                Assert.Equal(2, danv.ThumbnailControl.Items.Count);
                Assert.Equal(120, danv.ImageControl.Image.Width);
                // Layers follow page order, so Layers[0] holds page 0's annotations and Layers[1]
                // holds page 1's.
                Assert.Equal("Cover", danv.Annotations.Layers[0].Items.OfType<TextAnnotation>().Single().Text);
                Assert.Equal("Bk 12 Pg 3", danv.Annotations.Layers[1].Items.OfType<TextAnnotation>().Single().Text);
                Assert.Single(danv.Annotations.Layers[1].Items.OfType<RectangleAnnotation>());
            });
        }

        [Fact]
        public void ThumbnailSelectedItemChangedShowsThatPage()
        {
            Ui.Run(() =>
            {
                string path = TestTiff.Write(TestTiff.Folder() + "doc.tif", 120, 128, 136);
                AnnotateViewer anv = new AnnotateViewer();
                // Index 2 is the third page, so the viewer must show the image that is 136 wide.
                Assert.True(Lib.BTAtalasoftThumbnailSelectedItemChanged(anv, 2, path));
                Assert.Equal(136, anv.Image.Width);
            });
        }

        [Fact]
        public void CreateImageFromThumbnailsKeepsTheirOrder()
        {
            Ui.Run(() =>
            {
                string dir = TestTiff.Folder();
                string path = TestTiff.Write(dir + "doc.tif", 120, 128, 136);
                ThumbnailView tnv = new ThumbnailView();
                // With no thumbnails, the method returns an empty string instead of a file path.
                Assert.Equal(string.Empty, Lib.BTAtalasoftCreateImageFromThumbnails(tnv, dir));
                // The thumbnails are added in reverse page order. The built file follows their
                // order in the view rather than their frame indexes, so its widths read 136 and
                // then 120.
                tnv.Items.Add(path, 2, "Page 3");
                tnv.Items.Add(path, 0, "Page 1");

                Assert.Equal(new[] { 136, 120 }, Widths(Lib.BTAtalasoftCreateImageFromThumbnails(tnv, dir)));
            });
        }

        [Fact]
        public void InitializeResetAndClearSetUpAndEmptyTheControls()
        {
            Ui.Run(() =>
            {
                string dir = TestTiff.Folder();
                string path = TestTiff.Write(dir + "doc.tif", 120, 128);
                AnnotateViewer anv = new AnnotateViewer();
                ThumbnailView tnv = new ThumbnailView();
                DocumentAnnotationViewer danv = new DocumentAnnotationViewer();
                Lib.BTInitializeAtalasoftAnnotationView(anv);
                Lib.BTInitializeAtalasoftThumbnailView(tnv);
                Lib.BTInitializeAtalasoftDocumentAnnotationViewer(danv);
                // These are the settings that each initializer is expected to apply.
                Assert.Equal(AutoZoomMode.FitToWidth, anv.AutoZoom);
                Assert.Equal(ThumbnailSelectionMode.MultiExtended, tnv.SelectionMode);
                Assert.Equal(AutoZoomMode.BestFit, danv.ImageControl.AutoZoom);

                Lib.BTAtalasoftLoadImageFile(tnv, path);
                anv.Open(path, 1);
                // The reset must empty the thumbnail list and leave the annotation viewer with no
                // image.
                Lib.BTAtalasoftResetImageControls(tnv, anv);
                Assert.Empty(tnv.Items);
                Assert.Null(anv.Image);

                Lib.BTAtalasoftLoadMultipleImageFilesDocAnnView(danv, path, false, dir, false);
                Lib.BTClearAtalasoftDocumentAnnotationViewer(danv);
                Assert.Empty(danv.ThumbnailControl.Items);
                Assert.Empty(danv.Annotations.Layers);
            });
        }

        [Fact]
        public void ByteAlignImageWidensPagesToAMultipleOfEightAsGroup3Fax()
        {
            Ui.Run(() =>
            {
                string dir = TestTiff.Folder();
                // The width 125 is not a multiple of eight and must come out as 128. Every output
                // page is also written with Group 3 fax compression.
                string path = TestTiff.Write(dir + "doc.tif", 120, 125);
                string aligned = TestTiff.Write(dir + "aligned.tif", 120, 128);

                Assert.True(Lib.BTByteAlignImage(path, dir + "out.tif"));
                // A file whose pages are already multiples of eight still reports success, but no
                // output file is written for it.
                Assert.True(Lib.BTByteAlignImage(aligned, dir + "none.tif"));

                Assert.Equal(new[] { 120, 128 }, Widths(dir + "out.tif"));
                Assert.All(TestTiff.Read(dir + "out.tif"), p => Assert.Equal(Compression.CCITTFAX3, p.Compression));
                Assert.False(File.Exists(dir + "none.tif"));
            });
        }

        [Fact]
        public void UpdateDeleteAndInsertChangeThePagesOfTheFile()
        {
            Ui.Run(() =>
            {
                string dir = TestTiff.Folder();
                string path = TestTiff.Write(dir + "doc.tif", 120, 128, 136);
                string other = TestTiff.Write(dir + "other.tif", 200, 208);
                AtalaImage replacement = Lib.BTAtalasoftGetSingleImageFromFile(other, 0);

                // Page index 1 is replaced by other's first page, giving 120, 200, 136. Deleting
                // index 0 then leaves 200, 136. Inserting other at index 1 puts both of its pages
                // ahead of the old second page, giving 200, 200, 208, 136.
                Lib.BTUpdateAtalasoftImage(path, replacement, 1, dir);
                Assert.Equal(new[] { 120, 200, 136 }, Widths(path));
                Lib.BTDeleteImagePage(path, 0, dir);
                Assert.Equal(new[] { 200, 136 }, Widths(path));
                Lib.BTInsertImage(path, 1, other, dir);
                Assert.Equal(new[] { 200, 200, 208, 136 }, Widths(path));
            });
        }
    }
}
