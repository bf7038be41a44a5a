/*
 * Writes small multi-page grayscale TIFFs for the tests and reads them back into Page records,
 * using LibTiff directly rather than the imaging library under test. Every page is Height rows,
 * and its width serves as a label. Write draws a dark band in rows 10 to 49, inset 10 pixels from
 * each side, so Read can tell from two sample pixels whether a page is upright or turned 180
 * degrees. Annotate and Annotations store and read back a Wang-format annotation layer in a page's
 * annotation tag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Atalasoft.Annotate;
using Atalasoft.Annotate.Formatters;
using Atalasoft.Annotate.UI;
using Atalasoft.Imaging.Metadata;
using TiffTag = BitMiracle.LibTiff.Classic.TiffTag;
using BitMiracle.LibTiff.Classic;

namespace SellaTix.Tests
{
    /// <summary>One page as the tests read it back.</summary>
    public class Page
    {
        public int Width;
        public int Height;
        public int BitsPerSample;
        public Compression Compression;
        /// <summary>Dark pixels in the top band, where Write puts a page's content.</summary>
        public bool TopDark;
        /// <summary>
        /// True when the pixel 30 rows above the bottom, at mid-width, is dark; a 180 degree turn
        /// moves the band there.
        /// </summary>
        public bool BottomDark;
    }

    /// <summary>Makes and reads the TIFF files the tests use.</summary>
    public static class TestTiff
    {
        /// <summary>
        /// Rows per page; a page turned 90 degrees becomes this wide, which the rotation tests
        /// check against.
        /// </summary>
        public const int Height = 160;

        public static string Folder()
        {
            // A new GUID folder per call keeps the tests' files apart; the trailing separator lets
            // callers append a file name directly.
            string folder = Path.Combine(Path.GetTempPath(), "SellaTixTests", Guid.NewGuid().ToString()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>An 8 bit gray page per width, each with a black band at its top; a negative
        /// width makes a blank page of that width.</summary>
        public static string Write(string path, params int[] widths)
        {
            using (Tiff tif = Tiff.Open(path, "w"))
            {
                foreach (int signedWidth in widths)
                {
                    int width = Math.Abs(signedWidth);
                    tif.SetField(TiffTag.IMAGEWIDTH, width);
                    tif.SetField(TiffTag.IMAGELENGTH, Height);
                    tif.SetField(TiffTag.BITSPERSAMPLE, 8);
                    tif.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                    tif.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                    tif.SetField(TiffTag.ROWSPERSTRIP, Height);
                    byte[] row = new byte[width];
                    for (int y = 0; y < Height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // Under MINISBLACK, 0 is black; for width 120 the band covers x 10 to
                            // 109 and y 10 to 49, and a negative width leaves every pixel at 255.
                            row[x] = (byte)(signedWidth > 0 && y >= 10 && y < 50 && x >= 10 && x < width - 10 ? 0 : 255);
                        }
                        tif.WriteScanline(row, y);
                    }
                    // Ends this page's directory, so the next width starts a new page.
                    tif.WriteDirectory();
                }
            }
            return path;
        }

        public static List<Page> Read(string path)
        {
            List<Page> pages = new List<Page>();
            using (Tiff tif = Tiff.Open(path, "r"))
            {
                do
                {
                    Page page = new Page();
                    page.Width = tif.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
                    page.Height = tif.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
                    // Defaulted reads return the TIFF default when a writer omitted the tag.
                    page.BitsPerSample = tif.GetFieldDefaulted(TiffTag.BITSPERSAMPLE)[0].ToInt();
                    page.Compression = (Compression)tif.GetFieldDefaulted(TiffTag.COMPRESSION)[0].ToInt();
                    int[] raster = new int[page.Width * page.Height];
                    // Reading as RGBA oriented top-left evens out bit depth and photometric, so 1
                    // bit and 8 bit pages are sampled the same way.
                    tif.ReadRGBAImageOriented(page.Width, page.Height, raster, Orientation.TOPLEFT);
                    // Row 30 lies inside the band's rows 10 to 49; a red value below 128 counts as
                    // dark.
                    page.TopDark = Tiff.GetR(raster[30 * page.Width + page.Width / 2]) < 128;
                    // On a 160 row page this samples row 130, inside rows 110 to 149, where the
                    // band lands after a 180 degree turn.
                    page.BottomDark = Tiff.GetR(raster[(page.Height - 30) * page.Width + page.Width / 2]) < 128;
                    pages.Add(page);
                }
                while (tif.ReadDirectory());
            }
            return pages;
        }

        /// <summary>Stores a text annotation on the page, as an annotating program saves it.</summary>
        public static void Annotate(string path, int page, string text, float fontSize)
        {
            LayerAnnotation layer = new LayerAnnotation();
            layer.Items.Add(new TextAnnotation { Text = text, Font = new AnnotationFont("Arial", fontSize), Location = new System.Drawing.PointF(5, 5), Size = new System.Drawing.SizeF(60, 20) });
            layer.Items.Add(new RectangleAnnotation { Fill = System.Drawing.Color.Yellow, Location = new System.Drawing.PointF(5, 100), Size = new System.Drawing.SizeF(30, 20) });
            byte[] data;
            using (AnnotateViewer viewer = new AnnotateViewer())
            {
                // Serializes the layer in Wang format through a throwaway viewer's annotation
                // controller.
                data = viewer.Annotations.Save(layer, new WangFormatter());
            }
            using (BTUpdateableTiffFile file = new BTUpdateableTiffFile(path))
            {
                // Replaces the page's annotation tag with these bytes and saves over the same
                // file.
                file.ReplaceTiffTag(page, new Atalasoft.Imaging.Metadata.TiffTag(TiffTagID.Annotation, data, TiffTagDataType.Byte));
                file.Save(path);
            }
        }

        /// <summary>The annotations stored on the page.</summary>
        public static LayerAnnotation Annotations(string path, int page)
        {
            LayerAnnotation layer = new LayerAnnotation();
            using (FileStream fs = File.OpenRead(path))
            {
                // Reads only that page's annotation tag; a page without one leaves the returned
                // layer empty.
                Atalasoft.Imaging.Metadata.TiffTag tag = Atalasoft.Imaging.Codec.TiffDecoder.GetTiffTag((int)TiffTagID.Annotation, fs, page);
                if (tag != null)
                {
                    using (AnnotateViewer viewer = new AnnotateViewer())
                    {
                        viewer.Annotations.Load((byte[])tag.Data, layer, AnnotationDataFormat.Wang);
                    }
                }
            }
            return layer;
        }
    }
}
