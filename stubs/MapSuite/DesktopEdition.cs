// Stand-in for Map Suite's ThinkGeo.MapSuite.DesktopEdition, which can't be had here: a plain
// Windows Forms control that draws its overlays for the current extent; only the members that
// src/ calls. Quality, resize, snapping, focus, threading and the extent overlay's modes are kept
// as set and not acted on.
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using ThinkGeo.MapSuite.Core;

namespace ThinkGeo.MapSuite.DesktopEdition
{
    public enum MapMouseWheelMode { ZoomInOrOut }
    public enum MapRightClickDragMode { ZoomInOrOut }
    public enum MapPanMode { Disabled }
    public enum ZoomLevelSnappingMode { SixLevelsPerZoom, FullScaleOfMap }
    public enum MapFocusMode { Mouse }
    public enum MapThreadingMode { None }

    public class ExtentInteractiveOverlay
    {
        public MapMouseWheelMode MouseWheelMode { get; set; }
        public MapRightClickDragMode RightClickDragMode { get; set; }
        public MapPanMode PanMode { get; set; }
    }

    public class LayerOverlay
    {
        public LayerOverlay()
        {
            Layers = new GeoCollection<Layer>();
        }

        public GeoCollection<Layer> Layers { get; private set; }
        public DrawingExceptionMode DrawingExceptionMode { get; set; }

        internal void Draw(GeoCanvas canvas)
        {
            try
            {
                foreach (Layer layer in Layers)
                    layer.Draw(canvas);
            }
            catch (Exception e) when (DrawingExceptionMode == DrawingExceptionMode.DrawException)
            {
                DrawExceptionCore(canvas, e);
            }
        }

        protected virtual void DrawExceptionCore(GeoCanvas canvas, Exception e)
        {
        }
    }

    public class WinformsMap : Control
    {
        // At scale one a metre of the map is a metre of screen, at 96 pixels an inch; the program's
        // map unit is Meter.
        private const double PixelsPerMapUnitAtScaleOne = 96 / 0.0254;
        private RectangleShape extent;
        private double scale;

        public WinformsMap()
        {
            DoubleBuffered = true;
            Overlays = new GeoCollection<LayerOverlay>();
            ExtentOverlay = new ExtentInteractiveOverlay();
        }

        public GeoCollection<LayerOverlay> Overlays { get; private set; }
        public ExtentInteractiveOverlay ExtentOverlay { get; private set; }
        public GeographyUnit MapUnit { get; set; }
        public MapResizeMode MapResizeMode { get; set; }
        public DrawingQuality DrawingQuality { get; set; }
        public SmoothingMode SmoothingMode { get; set; }
        public CompositingQuality CompositingQuality { get; set; }
        public TextRenderingHint TextRenderingHint { get; set; }
        public ZoomLevelSnappingMode ZoomLevelSnapping { get; set; }
        public MapFocusMode MapFocusMode { get; set; }
        public MapThreadingMode ThreadingMode { get; set; }
        public double MaximumScale { get; set; }
        public double MinimumScale { get; set; }

        // The extent as set, widened on its short side to the control's aspect, about its centre.
        public RectangleShape CurrentExtent
        {
            get { return extent == null ? null : Around(extent.GetCenterPoint(), Math.Max(extent.Width / Width, extent.Height / Height)); }
            set { extent = value; }
        }

        public double CurrentScale
        {
            get { return extent == null ? scale : CurrentExtent.Width / Width * PixelsPerMapUnitAtScaleOne; }
            set
            {
                scale = value;
                if (extent != null)
                    extent = Around(extent.GetCenterPoint(), value / PixelsPerMapUnitAtScaleOne);
            }
        }

        private RectangleShape Around(PointShape center, double unitsPerPixel)
        {
            return new RectangleShape(center.X - unitsPerPixel * Width / 2, center.Y + unitsPerPixel * Height / 2, center.X + unitsPerPixel * Width / 2, center.Y - unitsPerPixel * Height / 2);
        }

        public void ZoomToScale(double targetScale)
        {
            CurrentScale = Math.Max(MinimumScale, Math.Min(MaximumScale, targetScale));
        }

        public void ZoomIntoCenter(int percentage, PointShape worldPoint)
        {
            ZoomAround(worldPoint, 1 / (1 + percentage / 100d));
        }

        public void ZoomOutToCenter(int percentage, PointShape worldPoint)
        {
            ZoomAround(worldPoint, 1 + percentage / 100d);
        }

        private void ZoomAround(PointShape worldPoint, double scaleFactor)
        {
            double targetScale = CurrentScale * scaleFactor;
            extent = Around(worldPoint, CurrentExtent.Width / Width);
            ZoomToScale(targetScale);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (extent == null)
                return;
            GeoCanvas canvas = new GeoCanvas(e.Graphics, CurrentExtent, Width, Height);
            foreach (LayerOverlay overlay in Overlays)
                overlay.Draw(canvas);
        }
    }
}
