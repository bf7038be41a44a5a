// Stand-in for Atalasoft DotImage annotations (Atalasoft.Annotate, .Annotate.Formatters, .Annotate.UI):
// text and filled-rectangle annotations in layers, one layer a page; the image viewers that hold them;
// and a "Wang" formatter that writes and reads one small binary layout of this stand-in's own
// (not the Wang format). Only the members this project calls.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Atalasoft.Annotate.Formatters;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.ColorManagement;
using Atalasoft.Imaging.ImageProcessing;
using Atalasoft.Imaging.WinControls;

namespace Atalasoft.Annotate
{
    public enum AnnotationDataFormat
    {
        Wang
    }

    public class AnnotationFont
    {
        public AnnotationFont(string name, float size)
        {
            Name = name;
            Size = size;
        }

        public string Name { get; set; }

        public float Size { get; set; }
    }

    /// <summary>An annotation as read from a file, before a viewer shows it.</summary>
    public abstract class AnnotationData
    {
        internal WangAttributeData Attributes;
    }

    public class TextData : AnnotationData
    {
        public TextData(WangAttributeData data)
        {
            Attributes = data;
        }
    }

    public class RectangleData : AnnotationData
    {
        public RectangleData(WangAttributeData data)
        {
            Attributes = data;
        }
    }

    /// <summary>The annotations of one page.</summary>
    public class LayerData : AnnotationData
    {
        internal readonly List<AnnotationData> Items = new List<AnnotationData>();
    }

    /// <summary>Supplies each page's annotations to a DocumentAnnotationViewer.</summary>
    public interface IAnnotationDataProvider
    {
        LayerData GetLayerData(int frameIndex);

        void PrepareForExtraction(AtalaImage image);

        void PrepareForExtraction(RandomAccessImageSource source, int frameIndex);

        void PrepareForExtraction(string fileName, int frameIndex);

        void PrepareForExtraction(Stream stream, int frameIndex);
    }
}

namespace Atalasoft.Annotate.Formatters
{
    public enum WangAnnotationType
    {
        FilledRectangle,
        TypedText
    }

    /// <summary>One stored annotation: its kind, bounds, colour, and for text its words and font.</summary>
    public class WangAttributeData
    {
        public WangAnnotationType Type { get; internal set; }

        internal RectangleF Bounds;
        internal int Color;
        internal string Text = string.Empty;
        internal string FontName = string.Empty;
        internal float FontSize;
    }

    public class WangAnnotationSerializationEventArgs : EventArgs
    {
        internal WangAnnotationSerializationEventArgs(WangAttributeData data)
        {
            Data = data;
        }

        public object Data { get; private set; }

        public AnnotationData AnnotationData { get; set; }
    }

    /// <summary>Reads and writes annotations in this stand-in's layout: a count, then for each
    /// annotation its type, bounds, text, font name, font size and colour.</summary>
    public class WangFormatter
    {
        /// <summary>Raised for each stored annotation; the handler sets AnnotationData to keep it.</summary>
        public event EventHandler<WangAnnotationSerializationEventArgs> DeserializeAnnotation;

        public object Deserialize(Stream stream)
        {
            LayerData layer = new LayerData();
            foreach (WangAttributeData data in Read(stream))
            {
                WangAnnotationSerializationEventArgs e = new WangAnnotationSerializationEventArgs(data);
                if (DeserializeAnnotation != null)
                {
                    DeserializeAnnotation(this, e);
                }
                if (e.AnnotationData != null)
                {
                    layer.Items.Add(e.AnnotationData);
                }
            }
            return layer;
        }

        internal static List<WangAttributeData> Read(Stream stream)
        {
            List<WangAttributeData> items = new List<WangAttributeData>();
            BinaryReader reader = new BinaryReader(stream);
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                WangAttributeData data = new WangAttributeData();
                data.Type = (WangAnnotationType)reader.ReadInt32();
                data.Bounds = new RectangleF(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                data.Text = reader.ReadString();
                data.FontName = reader.ReadString();
                data.FontSize = reader.ReadSingle();
                data.Color = reader.ReadInt32();
                items.Add(data);
            }
            return items;
        }

        internal static byte[] Write(ICollection<WangAttributeData> items)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);
            writer.Write(items.Count);
            foreach (WangAttributeData data in items)
            {
                writer.Write((int)data.Type);
                writer.Write(data.Bounds.X);
                writer.Write(data.Bounds.Y);
                writer.Write(data.Bounds.Width);
                writer.Write(data.Bounds.Height);
                writer.Write(data.Text);
                writer.Write(data.FontName);
                writer.Write(data.FontSize);
                writer.Write(data.Color);
            }
            writer.Flush();
            return ms.ToArray();
        }
    }
}

namespace Atalasoft.Annotate.UI
{
    public enum AnnotateInteractMode
    {
        None,
        AuthorSelected
    }

    public enum ControlSeparator
    {
        Collapse
    }

    public abstract class AnnotationUI
    {
        public PointF Location { get; set; }

        public SizeF Size { get; set; }

        internal abstract WangAttributeData ToWang();

        internal static AnnotationUI FromWang(WangAttributeData data)
        {
            AnnotationUI annotation;
            if (data.Type == WangAnnotationType.TypedText)
            {
                annotation = new TextAnnotation { Text = data.Text, Font = new AnnotationFont(data.FontName, data.FontSize) };
            }
            else
            {
                annotation = new RectangleAnnotation { Fill = Color.FromArgb(data.Color) };
            }
            annotation.Location = data.Bounds.Location;
            annotation.Size = data.Bounds.Size;
            return annotation;
        }
    }

    public class TextAnnotation : AnnotationUI
    {
        public string Text { get; set; }

        public AnnotationFont Font { get; set; }

        internal override WangAttributeData ToWang()
        {
            WangAttributeData data = new WangAttributeData { Type = WangAnnotationType.TypedText, Text = Text, FontName = Font.Name, FontSize = Font.Size };
            data.Bounds = new RectangleF(Location, Size);
            return data;
        }
    }

    public class RectangleAnnotation : AnnotationUI
    {
        public Color Fill { get; set; }

        internal override WangAttributeData ToWang()
        {
            return new WangAttributeData { Type = WangAnnotationType.FilledRectangle, Bounds = new RectangleF(Location, Size), Color = Fill.ToArgb() };
        }
    }

    /// <summary>The annotations of one page.</summary>
    public class LayerAnnotation
    {
        private readonly Collection<AnnotationUI> items = new Collection<AnnotationUI>();

        public Collection<AnnotationUI> Items { get { return items; } }
    }

    public class UndoManager
    {
        public int Levels { get; set; }

        public void Clear()
        {
        }
    }

    public class AnnotationSaveOptions
    {
        public bool EmbedAnnotations { get; set; }

        public AnnotationDataFormat TiffAnnotationFormat { get; set; }
    }

    public delegate void AnnotationSaveOptionsHandler(DocumentAnnotationViewer viewer, AnnotationSaveOptions options);

    /// <summary>A viewer's annotation layers, one a page, and the layer being shown.</summary>
    public class AnnotationController
    {
        private readonly Collection<LayerAnnotation> layers = new Collection<LayerAnnotation>();
        private readonly UndoManager undoManager = new UndoManager();
        private readonly List<AnnotationUI> selection = new List<AnnotationUI>();

        public Collection<LayerAnnotation> Layers { get { return layers; } }

        public UndoManager UndoManager { get { return undoManager; } }

        public LayerAnnotation CurrentLayer { get; set; }

        public bool ClipToDocument { get; set; }

        public object DefaultSecurity { get; set; }

        public AnnotateInteractMode InteractMode { get; set; }

        public void SelectFromBounds(RectangleF bounds, bool clearSelection)
        {
            if (clearSelection)
            {
                selection.Clear();
            }
            if (CurrentLayer != null)
            {
                foreach (AnnotationUI annotation in CurrentLayer.Items)
                {
                    if (bounds.Contains(new RectangleF(annotation.Location, annotation.Size)))
                    {
                        selection.Add(annotation);
                    }
                }
            }
        }

        /// <summary>Adds the stored annotations to the layer.</summary>
        public void Load(byte[] data, LayerAnnotation layer, AnnotationDataFormat format)
        {
            foreach (WangAttributeData item in WangFormatter.Read(new MemoryStream(data)))
            {
                layer.Items.Add(AnnotationUI.FromWang(item));
            }
        }

        public byte[] Save(LayerAnnotation layer, WangFormatter formatter)
        {
            List<WangAttributeData> items = new List<WangAttributeData>();
            foreach (AnnotationUI annotation in layer.Items)
            {
                items.Add(annotation.ToWang());
            }
            return WangFormatter.Write(items);
        }

        internal void Add(LayerAnnotation layer, LayerData data)
        {
            foreach (AnnotationData item in data.Items)
            {
                layer.Items.Add(AnnotationUI.FromWang(item.Attributes));
            }
        }
    }

    /// <summary>Shows the current image of its collection at the zoom its AutoZoom mode gives, or at
    /// Zoom when the mode is None.</summary>
    public class AnnotateViewer : ScrollableControl
    {
        private readonly ImageCollection images = new ImageCollection();
        private readonly AnnotationController annotations = new AnnotationController();
        private readonly UndoManager undoManager = new UndoManager();
        private AutoZoomMode autoZoom = AutoZoomMode.None;
        private MouseToolType mouseTool;
        private double zoom = 1.0;
        private Point dragStart;

        public AnnotateViewer()
        {
            DoubleBuffered = true;
            AutoScroll = true;
            images.Changed += delegate
            {
                UpdateView();
                if (ImageChanged != null)
                {
                    ImageChanged(this, new ImageEventArgs());
                }
            };
        }

        public event ImageEventHandler ImageChanged;

        public ImageCollection Images { get { return images; } }

        public AtalaImage Image { get { return images.Current; } }

        public AnnotationController Annotations { get { return annotations; } }

        public UndoManager UndoManager { get { return undoManager; } }

        public UndoManager Undos { get { return undoManager; } }

        public Rubberband Selection { get; set; }

        public bool MultipageAnnotateMode { get; set; }

        public bool Asynchronous { get; set; }

        public float RotationSnapInterval { get; set; }

        public float RotationSnapThreshold { get; set; }

        public ColorProfile DisplayProfile { get; set; }

        public ColorProfile OutputProfile { get; set; }

        public MouseToolType MouseTool
        {
            get { return mouseTool; }
            set
            {
                mouseTool = value;
                if (value == MouseToolType.Selection && Selection == null)
                {
                    Selection = new Rubberband();
                }
            }
        }

        /// <summary>Setting None keeps the factor the previous mode gave.</summary>
        public AutoZoomMode AutoZoom
        {
            get { return autoZoom; }
            set
            {
                if (value == AutoZoomMode.None)
                {
                    zoom = Zoom;
                }
                autoZoom = value;
                UpdateView();
            }
        }

        public double Zoom
        {
            get { return autoZoom == AutoZoomMode.None || Image == null ? zoom : FitZoom(); }
            set
            {
                zoom = value;
                UpdateView();
            }
        }

        public void SetZoomMode(AutoZoomMode mode)
        {
            AutoZoom = mode;
        }

        public void Open(string fileName, int frameIndex)
        {
            AtalaImage image;
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                image = new TiffDecoder().Read(fs, frameIndex, null);
            }
            images.Clear();
            images.Add(image);
        }

        public void ApplyCommand(ImageCommand command)
        {
            images[images.CurrentIndex] = command.Apply(Image).Image;
        }

        private double FitZoom()
        {
            double width = ClientSize.Width / (double)Image.Width;
            double height = ClientSize.Height / (double)Image.Height;
            switch (autoZoom)
            {
                case AutoZoomMode.FitToWidth:
                    return width;
                case AutoZoomMode.FitToHeight:
                    return height;
                case AutoZoomMode.BestFitShrinkOnly:
                    return Math.Min(1.0, Math.Min(width, height));
                default:
                    return Math.Min(width, height);
            }
        }

        private Size ShownSize
        {
            get
            {
                double factor = Math.Max(Zoom, 0.01);
                return new Size((int)(Image.Width * factor), (int)(Image.Height * factor));
            }
        }

        private void UpdateView()
        {
            if (Image == null || autoZoom == AutoZoomMode.BestFit || autoZoom == AutoZoomMode.BestFitShrinkOnly)
            {
                AutoScrollMinSize = Size.Empty;
            }
            else
            {
                Size shown = ShownSize;
                AutoScrollMinSize = new Size(autoZoom == AutoZoomMode.FitToWidth ? 0 : shown.Width, autoZoom == AutoZoomMode.FitToHeight ? 0 : shown.Height);
            }
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateView();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            dragStart = e.Location;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (mouseTool == MouseToolType.Selection && Selection != null)
            {
                Selection.Drawn(Rectangle.FromLTRB(Math.Min(dragStart.X, e.X), Math.Min(dragStart.Y, e.Y), Math.Max(dragStart.X, e.X), Math.Max(dragStart.Y, e.Y)));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Image != null)
            {
                Size shown = ShownSize;
                int x = Math.Max(0, (ClientSize.Width - shown.Width) / 2) + AutoScrollPosition.X;
                int y = Math.Max(0, (ClientSize.Height - shown.Height) / 2) + AutoScrollPosition.Y;
                e.Graphics.DrawImage(Image.Bitmap, new Rectangle(new Point(x, y), shown));
            }
        }
    }

    public class DocumentViewerSeparator
    {
        private readonly SplitContainer split;

        internal DocumentViewerSeparator(SplitContainer split)
        {
            this.split = split;
        }

        public Color BackColor
        {
            get { return split.BackColor; }
            set { split.BackColor = value; }
        }

        public ControlSeparator Mode { get; set; }

        public int MinSize
        {
            get { return split.Panel1MinSize; }
            set { split.Panel1MinSize = value; }
        }
    }

    /// <summary>Thumbnails of a document's pages beside a viewer of the selected page, with each page's
    /// annotation layer read through the AnnotationDataProvider.</summary>
    public class DocumentAnnotationViewer : UserControl
    {
        private readonly SplitContainer split = new SplitContainer();
        private readonly ThumbnailView thumbnails = new ThumbnailView();
        private readonly AnnotateViewer viewer = new AnnotateViewer();
        private readonly DocumentViewerSeparator separator;

        public DocumentAnnotationViewer()
        {
            separator = new DocumentViewerSeparator(split);
            split.Dock = DockStyle.Fill;
            thumbnails.Dock = DockStyle.Fill;
            viewer.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(thumbnails);
            split.Panel2.Controls.Add(viewer);
            Controls.Add(split);
            thumbnails.ThumbnailClicked += delegate(object sender, ThumbnailEventArgs e) { ShowPage(e.Thumbnail); };
        }

        public AnnotateViewer ImageControl { get { return viewer; } }

        public ThumbnailView ThumbnailControl { get { return thumbnails; } }

        public AnnotationController Annotations { get { return viewer.Annotations; } }

        public DocumentViewerSeparator Separator { get { return separator; } }

        public bool Asynchronous { get; set; }

        public bool SelectFirstPageOnOpen { get; set; }

        public AnnotationSaveOptionsHandler AnnotationSaveOptionsHandler { get; set; }

        public IAnnotationDataProvider AnnotationDataProvider { get; set; }

        public void Clear()
        {
            thumbnails.Items.Clear();
            viewer.Images.Clear();
        }

        public void Open(string fileName)
        {
            int count;
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                count = new TiffDecoder().GetFrameCount(fs);
            }
            Clear();
            Annotations.Layers.Clear();
            for (int i = 0; i < count; i++)
            {
                thumbnails.Items.Add(fileName, i, "Page " + (i + 1));
                LayerAnnotation layer = new LayerAnnotation();
                if (AnnotationDataProvider != null)
                {
                    AnnotationDataProvider.PrepareForExtraction(fileName, i);
                    LayerData data = AnnotationDataProvider.GetLayerData(i);
                    if (data != null)
                    {
                        Annotations.Add(layer, data);
                    }
                }
                Annotations.Layers.Add(layer);
            }
            if (SelectFirstPageOnOpen && count > 0)
            {
                thumbnails.Items[0].Selected = true;
                ShowPage(thumbnails.Items[0]);
            }
        }

        private void ShowPage(Thumbnail thumbnail)
        {
            viewer.Open(thumbnail.FilePath, thumbnail.FrameIndex);
            Annotations.CurrentLayer = Annotations.Layers[thumbnail.FrameIndex];
        }
    }
}
