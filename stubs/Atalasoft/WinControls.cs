// Stand-in for Atalasoft DotImage WinForms controls (Atalasoft.Imaging.WinControls): a thumbnail
// view that paints each page of its files and raises the click and selection events, the selection
// rubberband, and a print document for an image collection. Only the members this project calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using Atalasoft.Imaging.Codec;

namespace Atalasoft.Imaging.WinControls
{
    public enum AutoZoomMode
    {
        None,
        BestFit,
        BestFitShrinkOnly,
        FitToWidth,
        FitToHeight
    }

    public enum ThumbLoadMethod
    {
        Immediate,
        ByThread
    }

    public enum ThumbnailSelectionMode
    {
        Single,
        SingleSelection,
        MultiExtended
    }

    public enum MouseToolType
    {
        None,
        Selection
    }

    public enum PrintScaleMode
    {
        FitToEdges,
        FitToMargins
    }

    public class ThumbnailEventArgs : EventArgs
    {
        public ThumbnailEventArgs(Thumbnail thumbnail)
        {
            Thumbnail = thumbnail;
        }

        public Thumbnail Thumbnail { get; private set; }
    }

    public delegate void ThumbnailEventHandler(object sender, ThumbnailEventArgs e);

    public class RubberbandEventArgs : EventArgs
    {
    }

    public delegate void RubberbandEventHandler(object sender, RubberbandEventArgs e);

    /// <summary>The viewer's selection rectangle.</summary>
    public class Rubberband
    {
        public event RubberbandEventHandler Changed;

        public bool ClickLock { get; set; }

        public bool Visible { get; set; }

        public Rectangle Bounds { get; private set; }

        public void SetDisplayBounds(RectangleF bounds)
        {
            Bounds = Rectangle.Round(bounds);
        }

        /// <summary>The user drew the rectangle.</summary>
        internal void Drawn(Rectangle bounds)
        {
            Bounds = bounds;
            if (Changed != null)
            {
                Changed(this, new RubberbandEventArgs());
            }
        }
    }

    /// <summary>One page of a file in a ThumbnailView.</summary>
    public class Thumbnail
    {
        internal ThumbnailView View;
        internal Image Picture;
        private bool selected;

        internal Thumbnail(string filePath, int frameIndex, string caption)
        {
            FilePath = filePath;
            FrameIndex = frameIndex;
            Caption = caption;
        }

        public string FilePath { get; private set; }

        public int FrameIndex { get; private set; }

        internal string Caption { get; private set; }

        public bool Selected
        {
            get { return selected; }
            set
            {
                if (View != null)
                {
                    View.Select(this, value, false);
                }
                else
                {
                    selected = value;
                }
            }
        }

        internal void SetSelected(bool value)
        {
            selected = value;
        }
    }

    public class ThumbnailCollection : Collection<Thumbnail>
    {
        private readonly ThumbnailView view;

        internal ThumbnailCollection(ThumbnailView view)
        {
            this.view = view;
        }

        public Thumbnail Add(string filePath, int frameIndex, string caption)
        {
            Thumbnail thumbnail = new Thumbnail(filePath, frameIndex, caption);
            Add(thumbnail);
            return thumbnail;
        }

        /// <summary>Shows the given image as the thumbnail's picture.</summary>
        public void Update(Thumbnail thumbnail, AtalaImage image)
        {
            thumbnail.Picture = view.MakePicture(image);
            view.Invalidate();
        }

        protected override void InsertItem(int index, Thumbnail item)
        {
            item.View = view;
            base.InsertItem(index, item);
            view.UpdateLayout();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            view.UpdateLayout();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            view.UpdateLayout();
        }
    }

    /// <summary>Shows each page as a captioned picture in a grid; a click selects it.</summary>
    public class ThumbnailView : ScrollableControl
    {
        private const int CaptionHeight = 20;
        private const int Gap = 8;
        private readonly ThumbnailCollection items;
        private Size thumbnailSize = new Size(100, 100);

        public ThumbnailView()
        {
            items = new ThumbnailCollection(this);
            DoubleBuffered = true;
            AutoScroll = true;
            HighlightBackgroundColor = SystemColors.Highlight;
        }

        public event EventHandler SelectedIndexChanged;

        public event ThumbnailEventHandler ThumbnailClicked;

        public ThumbnailCollection Items { get { return items; } }

        public ReadOnlyCollection<Thumbnail> SelectedItems
        {
            get
            {
                List<Thumbnail> selected = new List<Thumbnail>();
                foreach (Thumbnail thumbnail in items)
                {
                    if (thumbnail.Selected)
                    {
                        selected.Add(thumbnail);
                    }
                }
                return selected.AsReadOnly();
            }
        }

        public bool Asynchronous { get; set; }

        /// <summary>
        /// This stub stores LoadMethod and Asynchronous but never reads them. Each thumbnail is
        /// decoded on the UI thread the first time OnPaint reaches its cell, whereas in DotImage
        /// ByThread loads thumbnails on a worker thread.
        /// </summary>
        public ThumbLoadMethod LoadMethod { get; set; }

        public ThumbnailSelectionMode SelectionMode { get; set; }

        public Color HighlightBackgroundColor { get; set; }

        public Size ThumbnailSize
        {
            get { return thumbnailSize; }
            set
            {
                thumbnailSize = value;
                UpdateLayout();
            }
        }

        internal void Select(Thumbnail thumbnail, bool value, bool extend)
        {
            if (value && !(extend && SelectionMode == ThumbnailSelectionMode.MultiExtended))
            {
                foreach (Thumbnail other in items)
                {
                    other.SetSelected(false);
                }
            }
            thumbnail.SetSelected(value);
            Invalidate();
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        internal Image MakePicture(AtalaImage image)
        {
            float scale = Math.Min(thumbnailSize.Width / (float)image.Width, thumbnailSize.Height / (float)image.Height);
            Bitmap picture = new Bitmap(Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));
            using (Graphics g = Graphics.FromImage(picture))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image.Bitmap, new Rectangle(Point.Empty, picture.Size));
            }
            return picture;
        }

        internal void UpdateLayout()
        {
            AutoScrollMinSize = new Size(0, (items.Count + Columns - 1) / Columns * CellSize.Height);
            Invalidate();
        }

        private Size CellSize { get { return new Size(thumbnailSize.Width + 2 * Gap, thumbnailSize.Height + CaptionHeight + 2 * Gap); } }

        private int Columns { get { return Math.Max(1, ClientSize.Width / CellSize.Width); } }

        private Rectangle CellBounds(int index)
        {
            Point origin = new Point(index % Columns * CellSize.Width, index / Columns * CellSize.Height);
            origin.Offset(AutoScrollPosition);
            return new Rectangle(origin, CellSize);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateLayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int i = 0; i < items.Count; i++)
            {
                Rectangle cell = CellBounds(i);
                if (!cell.IntersectsWith(e.ClipRectangle))
                {
                    continue;
                }
                Thumbnail thumbnail = items[i];
                if (thumbnail.Selected)
                {
                    using (Brush highlight = new SolidBrush(HighlightBackgroundColor))
                    {
                        e.Graphics.FillRectangle(highlight, cell);
                    }
                }
                if (thumbnail.Picture == null)
                {
                    thumbnail.Picture = LoadPicture(thumbnail);
                }
                if (thumbnail.Picture != null)
                {
                    e.Graphics.DrawImage(thumbnail.Picture, cell.X + (cell.Width - thumbnail.Picture.Width) / 2, cell.Y + Gap);
                }
                TextRenderer.DrawText(e.Graphics, thumbnail.Caption, Font, new Rectangle(cell.X, cell.Bottom - Gap - CaptionHeight, cell.Width, CaptionHeight), ForeColor);
            }
        }

        private Image LoadPicture(Thumbnail thumbnail)
        {
            try
            {
                using (FileStream fs = new FileStream(thumbnail.FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (AtalaImage image = new TiffDecoder().Read(fs, thumbnail.FrameIndex, null))
                {
                    return MakePicture(image);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            for (int i = 0; i < items.Count; i++)
            {
                if (CellBounds(i).Contains(e.Location))
                {
                    Thumbnail thumbnail = items[i];
                    bool extend = (ModifierKeys & Keys.Control) == Keys.Control;
                    Select(thumbnail, !(extend && thumbnail.Selected), extend);
                    if (ThumbnailClicked != null)
                    {
                        ThumbnailClicked(this, new ThumbnailEventArgs(thumbnail));
                    }
                    break;
                }
            }
        }
    }

    /// <summary>Prints every image of the collection, one a page, scaled to fit the page or its margins.</summary>
    public class ImagePrintDocument : PrintDocument
    {
        private readonly ImageCollection images;
        private int page;

        public ImagePrintDocument(ImageCollection images)
        {
            this.images = images;
        }

        public PrintScaleMode ScaleMode { get; set; }

        protected override void OnBeginPrint(PrintEventArgs e)
        {
            page = 0;
            base.OnBeginPrint(e);
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            if (page < images.Count)
            {
                AtalaImage image = images[page];
                Rectangle area = ScaleMode == PrintScaleMode.FitToEdges ? e.PageBounds : e.MarginBounds;
                if (area.Width <= 0 || area.Height <= 0)
                {
                    // Mono reports no printable area, so the caller's margins built from it leave no room: fit to the paper.
                    area = e.PageBounds;
                }
                if (OriginAtMargins)
                {
                    area.Offset(-e.MarginBounds.X, -e.MarginBounds.Y);
                }
                float scale = Math.Min(area.Width / (float)image.Width, area.Height / (float)image.Height);
                e.Graphics.DrawImage(image.Bitmap, area.X, area.Y, image.Width * scale, image.Height * scale);
                page++;
            }
            e.HasMorePages = page < images.Count;
        }
    }
}
