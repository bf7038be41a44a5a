// Stand-in for Atalasoft DotImage image processing commands. Real work for rotation, resampling,
// thresholding, blank page detection and margin cropping; the other commands return the page
// unchanged, as each one's comment says. Commands are [Serializable] so that saved filters load back.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Atalasoft.Imaging.ImageProcessing
{
    public class ImageResults
    {
        internal ImageResults(AtalaImage image)
        {
            Image = image;
        }

        public AtalaImage Image { get; private set; }
    }

    [Serializable]
    public abstract class ImageCommand
    {
        /// <summary>False: Apply leaves the source image as it is.</summary>
        public bool InPlaceProcessing { get { return false; } }

        public bool IsPixelFormatSupported(PixelFormat pixelFormat)
        {
            return pixelFormat == PixelFormat.Format1bppIndexed || pixelFormat == PixelFormat.Format8bppIndexed || pixelFormat == PixelFormat.Format24bppRgb;
        }

        public virtual ImageResults Apply(AtalaImage image)
        {
            return new ImageResults(Process(image));
        }

        /// <summary>The processed page; by default the page itself, unchanged.</summary>
        protected virtual AtalaImage Process(AtalaImage image)
        {
            return image;
        }

        internal static AtalaImage Draw(AtalaImage image, Size size, Action<Graphics> draw)
        {
            Bitmap bitmap = new Bitmap(size.Width, size.Height, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(System.Drawing.Color.White);
                g.InterpolationMode = image.PixelFormat == PixelFormat.Format1bppIndexed ? InterpolationMode.NearestNeighbor : InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.Half;
                draw(g);
            }
            return new AtalaImage(bitmap, image.PixelFormat);
        }
    }

    /// <summary>Scales the page to the given size.</summary>
    [Serializable]
    public class ResampleCommand : ImageCommand
    {
        private readonly Size size;

        public ResampleCommand(Size size)
        {
            this.size = size;
        }

        protected override AtalaImage Process(AtalaImage image)
        {
            return Draw(image, size, g => g.DrawImage(image.Bitmap, new Rectangle(Point.Empty, size)));
        }
    }
}

namespace Atalasoft.Imaging.ImageProcessing.Transforms
{
    /// <summary>Turns the page clockwise by a multiple of 90 degrees.</summary>
    [Serializable]
    public class RotateCommand : ImageCommand
    {
        private readonly double angle;

        public RotateCommand()
        {
        }

        public RotateCommand(double angle)
        {
            this.angle = angle;
        }

        protected override AtalaImage Process(AtalaImage image)
        {
            if (angle % 90 != 0)
            {
                throw new NotSupportedException("This stand-in rotates by multiples of 90 degrees only.");
            }
            RotateFlipType[] turns = { RotateFlipType.RotateNoneFlipNone, RotateFlipType.Rotate90FlipNone, RotateFlipType.Rotate180FlipNone, RotateFlipType.Rotate270FlipNone };
            AtalaImage result = (AtalaImage)image.Clone();
            result.Bitmap.RotateFlip(turns[(((int)(angle / 90)) % 4 + 4) % 4]);
            return result;
        }
    }

    /// <summary>Crops to a rectangle; with none given, this stand-in returns the page unchanged.</summary>
    [Serializable]
    public class CropCommand : ImageCommand
    {
    }
}

namespace Atalasoft.Imaging.ImageProcessing.Color
{
    /// <summary>Converts the page to 1 bit black and white at half brightness.</summary>
    [Serializable]
    public class DynamicThresholdCommand : ImageCommand
    {
        protected override AtalaImage Process(AtalaImage image)
        {
            int[] pixels = image.GetPixels();
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = AtalaImage.Luminance(pixels[i]) < 128 ? unchecked((int)0xff000000) : -1;
            }
            return AtalaImage.FromPixels(image.Width, image.Height, pixels, PixelFormat.Format1bppIndexed);
        }
    }
}

namespace Atalasoft.Imaging.ImageProcessing.Channels
{
    /// <summary>Halftone dithering; this stand-in returns the page unchanged.</summary>
    [Serializable]
    public class DitherCommand : ImageCommand
    {
    }
}

namespace Atalasoft.Imaging.ImageProcessing.Document
{
    public class BlankPageDetectionResults : ImageResults
    {
        internal BlankPageDetectionResults(AtalaImage image, bool blank) : base(image)
        {
            IsImageBlank = blank;
        }

        public bool IsImageBlank { get; private set; }
    }

    /// <summary>A page is blank when fewer than one pixel in a thousand is dark.</summary>
    [Serializable]
    public class BlankPageDetectionCommand : ImageCommand
    {
        public override ImageResults Apply(AtalaImage image)
        {
            int dark = 0;
            int[] pixels = image.GetPixels();
            foreach (int pixel in pixels)
            {
                if (AtalaImage.Luminance(pixel) < 128)
                {
                    dark++;
                }
            }
            return new BlankPageDetectionResults(image, dark * 1000 < pixels.Length);
        }
    }

    /// <summary>Crops the white margins down to the page's content (pixels that are not near white).</summary>
    [Serializable]
    public class MarginCropCommand : ImageCommand
    {
        protected override AtalaImage Process(AtalaImage image)
        {
            int[] pixels = image.GetPixels();
            int left = image.Width, top = image.Height, right = -1, bottom = -1;
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    if (AtalaImage.Luminance(pixels[y * image.Width + x]) < 224)
                    {
                        left = Math.Min(left, x);
                        right = Math.Max(right, x);
                        top = Math.Min(top, y);
                        bottom = Math.Max(bottom, y);
                    }
                }
            }
            if (right < 0)
            {
                return image;
            }
            Rectangle content = Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
            return Draw(image, content.Size, g => g.DrawImage(image.Bitmap, new Rectangle(Point.Empty, content.Size), content, GraphicsUnit.Pixel));
        }
    }

    public enum MorphoDocumentMode
    {
        Dilation,
        Erosion
    }

    /// <summary>Morphological dilation or erosion; this stand-in returns the page unchanged.</summary>
    [Serializable]
    public class MorphoDocumentCommand : ImageCommand
    {
        private readonly MorphoDocumentMode mode;

        public MorphoDocumentCommand(MorphoDocumentMode mode)
        {
            this.mode = mode;
        }
    }

    /// <summary>Black border cropping; this stand-in returns the page unchanged.</summary>
    [Serializable]
    public class AutoBorderCropCommand : ImageCommand
    {
    }

    /// <summary>Border removal; this stand-in returns the page unchanged.</summary>
    [Serializable]
    public class BorderRemovalCommand : ImageCommand
    {
    }

    /// <summary>Deskewing; this stand-in returns the page unchanged.</summary>
    [Serializable]
    public class AutoDeskewCommand : ImageCommand
    {
    }

    /// <summary>Halftone removal; this stand-in returns the page unchanged.</summary>
    [Serializable]
    public class HalftoneRemovalCommand : ImageCommand
    {
    }

    /// <summary>Hole punch removal; this stand-in returns the page unchanged.</summary>
    [Serializable]
    public class HolePunchRemovalCommand : ImageCommand
    {
    }

    /// <summary>Line removal; this stand-in returns the page unchanged.</summary>
    [Serializable]
    public class LineRemovalCommand : ImageCommand
    {
    }

    /// <summary>Median noise removal; this stand-in returns the page unchanged.</summary>
    [Serializable]
    public class DocumentMedianCommand : ImageCommand
    {
    }

    /// <summary>Despeckling; this stand-in returns the page unchanged.</summary>
    [Serializable]
    public class DocumentDespeckleCommand : ImageCommand
    {
    }

    /// <summary>Inverted text correction; this stand-in returns the page unchanged.</summary>
    [Serializable]
    public class AutoInvertTextCommand : ImageCommand
    {
    }
}
