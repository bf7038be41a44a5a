// Stand-in for Atalasoft DotImage (Atalasoft.Imaging.Codec, .Codec.Tiff, .Metadata): TIFF reading and
// writing through BitMiracle LibTiff.Net. A decoder reads the TIFF from the stream's current position
// and leaves the position where it was. Only the members this project calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.IO;
using Atalasoft.Imaging.Codec.Tiff;
using Atalasoft.Imaging.Metadata;
using BitMiracle.LibTiff.Classic;
using LibTiff = BitMiracle.LibTiff.Classic.Tiff;
using LibTiffTag = BitMiracle.LibTiff.Classic.TiffTag;

namespace Atalasoft.Imaging.Codec
{
    public class ImageReadException : Exception
    {
        public ImageReadException(string message) : base(message)
        {
        }
    }

    public abstract class ImageDecoder
    {
    }

    public abstract class ImageEncoder
    {
    }

    public enum TiffCompression
    {
        Default,
        Group3FaxEncoding
    }

    public class TiffEncoder : ImageEncoder
    {
        public TiffEncoder()
        {
        }

        public TiffEncoder(TiffCompression compression)
        {
            Compression = compression;
        }

        internal TiffCompression Compression { get; private set; }
    }

    public class TiffDecoder : ImageDecoder
    {
        public bool IsValidFormat(Stream stream)
        {
            long position = stream.Position;
            byte[] header = new byte[4];
            int read = stream.Read(header, 0, 4);
            stream.Position = position;
            return read == 4 && TiffIO.IsTiff(header);
        }

        public int GetFrameCount(Stream stream)
        {
            using (LibTiff tif = TiffIO.Open(TiffIO.ReadFromCurrent(stream)))
            {
                return tif.NumberOfDirectories();
            }
        }

        public AtalaImage Read(Stream stream, int frameIndex, ProgressEventHandler progress)
        {
            // The progress handler is ignored and never raised in this stub, unlike DotImage,
            // which reports decoding progress through it.
            using (LibTiff tif = TiffIO.Open(TiffIO.ReadFromCurrent(stream)))
            {
                TiffIO.SetFrame(tif, frameIndex);
                return TiffIO.ReadImage(tif);
            }
        }

        /// <summary>The tag's value in the given frame, or null when the frame has no such tag.</summary>
        public static Metadata.TiffTag GetTiffTag(int id, Stream stream, int frameIndex)
        {
            using (LibTiff tif = TiffIO.Open(TiffIO.ReadFromCurrent(stream)))
            {
                TiffIO.SetFrame(tif, frameIndex);
                return TiffIO.ReadTag(tif, id);
            }
        }
    }

    public static class RegisteredDecoders
    {
        /// <summary>The decoder for the stream's format, or null when none reads it.</summary>
        public static ImageDecoder GetDecoder(Stream stream)
        {
            // Only TIFF is recognised here, so a JPEG, PNG, BMP or other stream gives null,
            // whereas DotImage's registered decoders also read such formats.
            TiffDecoder decoder = new TiffDecoder();
            return decoder.IsValidFormat(stream) ? decoder : null;
        }
    }

    internal static class TiffIO
    {
        private static readonly LibTiff.TiffExtendProc parentExtender;

        static TiffIO()
        {
            LibTiff.SetErrorHandler(new QuietErrorHandler());
            parentExtender = LibTiff.SetTagExtender(ExtendTags);
        }

        // LibTiff does not know the annotation tag; register it as a counted byte array.
        private static void ExtendTags(LibTiff tif)
        {
            TiffFieldInfo[] info = { new TiffFieldInfo((LibTiffTag)(int)TiffTagID.Annotation, TiffFieldInfo.Variable, TiffFieldInfo.Variable, TiffType.BYTE, FieldBit.Custom, true, true, "Annotation") };
            tif.MergeFieldInfo(info, info.Length);
            if (parentExtender != null)
            {
                parentExtender(tif);
            }
        }

        private class QuietErrorHandler : TiffErrorHandler
        {
            public override void WarningHandler(LibTiff tif, string method, string format, params object[] args)
            {
            }

            public override void ErrorHandler(LibTiff tif, string method, string format, params object[] args)
            {
            }
        }

        internal static byte[] ReadFromCurrent(Stream stream)
        {
            long position = stream.Position;
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                stream.Position = position;
                return ms.ToArray();
            }
        }

        internal static bool IsTiff(byte[] data)
        {
            return data.Length >= 4 && ((data[0] == 'I' && data[1] == 'I' && data[2] == 42 && data[3] == 0)
                || (data[0] == 'M' && data[1] == 'M' && data[2] == 0 && data[3] == 42));
        }

        internal static LibTiff Open(byte[] data)
        {
            LibTiff tif = IsTiff(data) ? LibTiff.ClientOpen("stream", "r", new MemoryStream(data), new TiffStream()) : null;
            if (tif == null)
            {
                throw new ImageReadException("The stream does not hold a readable TIFF image.");
            }
            return tif;
        }

        internal static void SetFrame(LibTiff tif, int frameIndex)
        {
            if (frameIndex < 0 || frameIndex >= tif.NumberOfDirectories() || !tif.SetDirectory((short)frameIndex))
            {
                throw new ImageReadException("The TIFF image has no frame " + frameIndex + ".");
            }
        }

        internal static List<AtalaImage> ReadImages(byte[] data)
        {
            List<AtalaImage> images = new List<AtalaImage>();
            foreach (TiffDirectory directory in ReadDirectories(data, -1))
            {
                images.Add(directory.Image);
            }
            return images;
        }

        /// <summary>Every frame (frameIndex -1) or one frame, each with its annotation tag.</summary>
        internal static List<TiffDirectory> ReadDirectories(byte[] data, int frameIndex)
        {
            List<TiffDirectory> directories = new List<TiffDirectory>();
            using (LibTiff tif = Open(data))
            {
                int count = tif.NumberOfDirectories();
                for (int i = 0; i < count; i++)
                {
                    if (frameIndex < 0 || frameIndex == i)
                    {
                        SetFrame(tif, i);
                        TiffDirectory directory = new TiffDirectory(ReadImage(tif));
                        Metadata.TiffTag annotation = ReadTag(tif, (int)TiffTagID.Annotation);
                        if (annotation != null)
                        {
                            directory.Tags.Add(annotation);
                        }
                        directories.Add(directory);
                    }
                }
            }
            return directories;
        }

        internal static AtalaImage ReadImage(LibTiff tif)
        {
            int width = tif.GetField(LibTiffTag.IMAGEWIDTH)[0].ToInt();
            int height = tif.GetField(LibTiffTag.IMAGELENGTH)[0].ToInt();
            int bitsPerSample = tif.GetFieldDefaulted(LibTiffTag.BITSPERSAMPLE)[0].ToInt();
            int samplesPerPixel = tif.GetFieldDefaulted(LibTiffTag.SAMPLESPERPIXEL)[0].ToInt();
            int[] raster = new int[width * height];
            if (!tif.ReadRGBAImageOriented(width, height, raster, Orientation.TOPLEFT))
            {
                throw new ImageReadException("The TIFF frame could not be decoded.");
            }
            for (int i = 0; i < raster.Length; i++)
            {
                int abgr = raster[i];
                raster[i] = (int)(0xff000000 | (uint)(LibTiff.GetR(abgr) << 16) | (uint)(LibTiff.GetG(abgr) << 8) | (uint)LibTiff.GetB(abgr));
            }
            PixelFormat pixelFormat = bitsPerSample == 1 ? PixelFormat.Format1bppIndexed
                : samplesPerPixel == 1 ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb;
            return AtalaImage.FromPixels(width, height, raster, pixelFormat);
        }

        internal static Metadata.TiffTag ReadTag(LibTiff tif, int id)
        {
            FieldValue[] value = tif.GetField((LibTiffTag)id);
            if (value == null)
            {
                return null;
            }
            if (id == (int)TiffTagID.Annotation)
            {
                return new Metadata.TiffTag(TiffTagID.Annotation, value[1].GetBytes(), TiffTagDataType.Byte);
            }
            return new Metadata.TiffTag((TiffTagID)id, value[0].ToInt(), TiffTagDataType.Long);
        }

        /// <summary>Encodes the directories as one multi-page TIFF. Black and white pages, and every
        /// page under Group 3 fax compression, are written at 1 bit per pixel.</summary>
        internal static byte[] Write(IList<TiffDirectory> directories)
        {
            MemoryStream ms = new MemoryStream();
            using (LibTiff tif = LibTiff.ClientOpen("output", "w", ms, new TiffStream()))
            {
                foreach (TiffDirectory directory in directories)
                {
                    AtalaImage image = directory.Image;
                    bool group3 = directory.Encoder != null && directory.Encoder.Compression == TiffCompression.Group3FaxEncoding;
                    bool bilevel = group3 || image.PixelFormat == PixelFormat.Format1bppIndexed;
                    bool gray = !bilevel && image.PixelFormat == PixelFormat.Format8bppIndexed;
                    int width = image.Width;
                    int samples = bilevel || gray ? 1 : 3;

                    tif.SetField(LibTiffTag.IMAGEWIDTH, width);
                    tif.SetField(LibTiffTag.IMAGELENGTH, image.Height);
                    tif.SetField(LibTiffTag.BITSPERSAMPLE, bilevel ? 1 : 8);
                    tif.SetField(LibTiffTag.SAMPLESPERPIXEL, samples);
                    tif.SetField(LibTiffTag.PHOTOMETRIC, bilevel ? Photometric.MINISWHITE : gray ? Photometric.MINISBLACK : Photometric.RGB);
                    tif.SetField(LibTiffTag.COMPRESSION, group3 ? Compression.CCITTFAX3 : Compression.NONE);
                    tif.SetField(LibTiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                    tif.SetField(LibTiffTag.ROWSPERSTRIP, image.Height);
                    tif.SetField(LibTiffTag.SUBFILETYPE, FileType.PAGE);
                    foreach (Metadata.TiffTag tag in directory.Tags)
                    {
                        byte[] bytes = (byte[])tag.Data;
                        tif.SetField((LibTiffTag)tag.Id, bytes.Length, bytes);
                    }

                    int[] pixels = image.GetPixels();
                    byte[] row = new byte[bilevel ? (width + 7) / 8 : width * samples];
                    for (int y = 0; y < image.Height; y++)
                    {
                        Array.Clear(row, 0, row.Length);
                        for (int x = 0; x < width; x++)
                        {
                            int argb = pixels[y * width + x];
                            if (bilevel)
                            {
                                if (AtalaImage.Luminance(argb) < 128)
                                {
                                    row[x / 8] |= (byte)(0x80 >> (x % 8));
                                }
                            }
                            else if (gray)
                            {
                                row[x] = (byte)AtalaImage.Luminance(argb);
                            }
                            else
                            {
                                row[x * 3] = (byte)(argb >> 16);
                                row[x * 3 + 1] = (byte)(argb >> 8);
                                row[x * 3 + 2] = (byte)argb;
                            }
                        }
                        tif.WriteScanline(row, y);
                    }
                    tif.WriteDirectory();
                }
            }
            return ms.ToArray();
        }
    }
}

namespace Atalasoft.Imaging.Codec.Tiff
{
    /// <summary>A multi-page TIFF held in memory, page by page.</summary>
    public class TiffFile
    {
        private readonly Collection<TiffDirectory> images = new Collection<TiffDirectory>();

        public Collection<TiffDirectory> Images { get { return images; } }

        public void Read(Stream stream)
        {
            Read(stream, -1);
        }

        /// <summary>Reads one frame, which becomes Images[0].</summary>
        public void Read(Stream stream, int frameIndex)
        {
            images.Clear();
            foreach (TiffDirectory directory in TiffIO.ReadDirectories(TiffIO.ReadFromCurrent(stream), frameIndex))
            {
                images.Add(directory);
            }
        }

        public void Save(Stream stream)
        {
            byte[] data = TiffIO.Write(images);
            stream.Write(data, 0, data.Length);
            stream.SetLength(stream.Position);
        }

        public void Save(string fileName)
        {
            File.WriteAllBytes(fileName, TiffIO.Write(images));
        }
    }

    /// <summary>One page of a TiffFile: its image, the encoder it is saved with and its extra tags.</summary>
    public class TiffDirectory
    {
        private readonly Collection<Metadata.TiffTag> tags = new Collection<Metadata.TiffTag>();

        public TiffDirectory(AtalaImage image) : this(image, null)
        {
        }

        public TiffDirectory(AtalaImage image, TiffEncoder encoder)
        {
            Image = image;
            Encoder = encoder;
        }

        public Collection<Metadata.TiffTag> Tags { get { return tags; } }

        internal AtalaImage Image { get; private set; }

        internal TiffEncoder Encoder { get; private set; }
    }
}

namespace Atalasoft.Imaging.Metadata
{
    public enum TiffTagID
    {
        ImageWidth = 256,
        ImageLength = 257,
        Annotation = 32932
    }

    public enum TiffTagDataType
    {
        Byte,
        Long
    }

    public class TiffTag
    {
        public TiffTag(TiffTagID id, object data, TiffTagDataType dataType)
        {
            // The dataType argument is dropped in this stub, so a tag keeps only its id and data,
            // while DotImage's TiffTag also keeps its data type.
            Id = (int)id;
            Data = data;
        }

        public int Id { get; private set; }

        public object Data { get; private set; }
    }
}
