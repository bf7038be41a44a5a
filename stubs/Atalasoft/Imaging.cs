// Stand-in for Atalasoft DotImage (Atalasoft.Imaging): images, image collections and the workspace,
// holding pixels in System.Drawing bitmaps. Only the members this project calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.Codec.Tiff;
using Atalasoft.Imaging.ImageProcessing;

namespace Atalasoft.Imaging
{
    public delegate void ProgressEventHandler(object sender, EventArgs e);

    /// <summary>One page. Pixels live in a 32 bpp bitmap; PixelFormat is the depth the page is
    /// saved with (1 bpp black and white, 8 bpp gray or 24 bpp colour).</summary>
    public class AtalaImage : IDisposable
    {
        internal Bitmap Bitmap;
        private readonly PixelFormat pixelFormat;

        internal AtalaImage(Bitmap bitmap, PixelFormat pixelFormat)
        {
            Bitmap = bitmap;
            this.pixelFormat = pixelFormat;
        }

        public int Width { get { return Bitmap.Width; } }

        public int Height { get { return Bitmap.Height; } }

        public PixelFormat PixelFormat { get { return pixelFormat; } }

        public object Clone()
        {
            return new AtalaImage(new Bitmap(Bitmap), pixelFormat);
        }

        public void Dispose()
        {
            Bitmap.Dispose();
        }

        internal int[] GetPixels()
        {
            int[] pixels = new int[Width * Height];
            BitmapData data = Bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < Height; y++)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * Width, Width);
            }
            Bitmap.UnlockBits(data);
            return pixels;
        }

        internal static AtalaImage FromPixels(int width, int height, int[] pixels, PixelFormat pixelFormat)
        {
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < height; y++)
            {
                Marshal.Copy(pixels, y * width, data.Scan0 + y * data.Stride, width);
            }
            bitmap.UnlockBits(data);
            return new AtalaImage(bitmap, pixelFormat);
        }

        internal static int Luminance(int argb)
        {
            return (((argb >> 16) & 0xff) * 299 + ((argb >> 8) & 0xff) * 587 + (argb & 0xff) * 114) / 1000;
        }
    }

    public class AtalaFileStream : FileStream
    {
        public AtalaFileStream(string path, FileMode mode, FileAccess access) : base(path, mode, access, FileShare.ReadWrite)
        {
        }
    }

    /// <summary>Pages of a document, one of them current.</summary>
    public class ImageCollection : IDisposable
    {
        private readonly List<AtalaImage> images = new List<AtalaImage>();
        private int current = -1;
        internal event EventHandler Changed;

        internal ImageCollection()
        {
        }

        public ImageCollection(string fileName, ProgressEventHandler progress)
        {
            // The progress handler is ignored here, and Load reads the file only as TIFF, so a
            // file in any other format throws ImageReadException, unlike DotImage, which opens any
            // format its registered decoders read and can report progress.
            Load(fileName);
        }

        internal void Load(string fileName)
        {
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                foreach (AtalaImage image in TiffIO.ReadImages(TiffIO.ReadFromCurrent(fs)))
                {
                    Add(image);
                }
            }
        }

        public int Count { get { return images.Count; } }

        public AtalaImage this[int index]
        {
            get { return images[index]; }
            set
            {
                images[index] = value;
                OnChanged();
            }
        }

        public AtalaImage Current
        {
            get { return current >= 0 && current < images.Count ? images[current] : null; }
            set
            {
                current = images.IndexOf(value);
                OnChanged();
            }
        }

        public void Add(AtalaImage image)
        {
            images.Add(image);
            if (current < 0)
            {
                current = 0;
            }
            OnChanged();
        }

        public void Clear()
        {
            images.Clear();
            current = -1;
            OnChanged();
        }

        public void Dispose()
        {
            foreach (AtalaImage image in images)
            {
                image.Dispose();
            }
            images.Clear();
        }

        internal int CurrentIndex { get { return current; } }

        private void OnChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>Opens a multi-page file, applies commands to the current page and saves all pages.</summary>
    public class Workspace : IDisposable
    {
        private readonly ImageCollection images = new ImageCollection();

        public ImageCollection Images { get { return images; } }

        public AtalaImage Image
        {
            get { return images.Current; }
            set { images.Current = value; }
        }

        public void Open(string fileName)
        {
            images.Clear();
            images.Load(fileName);
        }

        public void ApplyCommand(ImageCommand command)
        {
            int index = images.CurrentIndex;
            AtalaImage result = command.Apply(images.Current).Image;
            images[index] = result;
            images.Current = result;
        }

        public void Save(string fileName, ImageEncoder encoder)
        {
            List<TiffDirectory> pages = new List<TiffDirectory>();
            for (int i = 0; i < images.Count; i++)
            {
                // This stub writes TIFF only: an encoder that is not a TiffEncoder throws
                // InvalidCastException at this cast, where DotImage saves in the format of
                // whichever encoder it is given.
                pages.Add(new TiffDirectory(images[i], (TiffEncoder)encoder));
            }
            File.WriteAllBytes(fileName, TiffIO.Write(pages));
        }

        public void Dispose()
        {
            images.Dispose();
        }
    }

    /// <summary>A source of pages that annotation data providers are told about.</summary>
    public abstract class RandomAccessImageSource
    {
    }

    public class ImageEventArgs : EventArgs
    {
    }

    public delegate void ImageEventHandler(object sender, ImageEventArgs e);
}

namespace Atalasoft.Imaging.ColorManagement
{
    /// <summary>A colour profile; this stand-in does no colour management, so viewers take null.</summary>
    public class ColorProfile
    {
    }
}
