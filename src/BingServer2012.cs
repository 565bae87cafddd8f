/*
 * Shows a Bing Maps hybrid tile layer in a WinForms map control and drives its zooming from the
 * mouse wheel. The constructor hooks Form1_Load and builds the control in InitializeComponent. On
 * load, LoadBingMapsLayer creates the tile layer, adds it to the custom overlay and sets the
 * starting extent and unit, and Form1_Load then overrides several designer settings before the
 * first refresh. Wheel events reach mapLink_MouseWheel through the mapLink property setter, which
 * forwards to ZoomIN or ZoomOUT. The two EX subclasses switch exception handling to drawing, so a
 * failing layer or overlay paints its exception text on the map instead of throwing.
 */
namespace BingServer2012
{
    [global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public class Form1 : global::System.Windows.Forms.Form
    {
        /// <summary>
        /// Assigning the map moves the wheel handler from the previous control to the new one, so
        /// only the current control drives mapLink_MouseWheel. Removing a freshly built delegate
        /// still works because delegates compare by target and method.
        /// </summary>
        internal virtual global::ThinkGeo.MapSuite.DesktopEdition.WinformsMap mapLink
        {
            get
            {
                return _mapLink;
            }

            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                global::System.Windows.Forms.MouseEventHandler handler = new global::System.Windows.Forms.MouseEventHandler(mapLink_MouseWheel);
                var obj = _mapLink;

                if (obj != null) obj.MouseWheel -= handler;
                _mapLink = value;
                obj = _mapLink;
                if (obj != null) obj.MouseWheel += handler;
            }
        }

        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("mapLink")]
        private global::ThinkGeo.MapSuite.DesktopEdition.WinformsMap _mapLink;

        public Form1()
        {
            // Load is hooked before InitializeComponent runs, but Form1_Load fires only when the
            // form is first shown, so mapLink exists by then.
            this.Load += new global::System.EventHandler(this.Form1_Load);
            this.InitializeComponent();
        }

        LayerOverlayEX mobjLayersOverlay;
        ThinkGeo.MapSuite.Core.RectangleShape mFullExtent;
        ThinkGeo.MapSuite.Core.GeographyUnit mobjMapUnits;
        ThinkGeo.MapSuite.Core.Proj4Projection mobjProjectionJUR;
        
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && this.components != null)
                {
                    this.components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        
        private global::System.ComponentModel.IContainer components;

        private void Form1_Load(object sender, global::System.EventArgs e)
        {
            // The overlay must exist before LoadBingMapsLayer runs, because that method adds the
            // tile layer to it and sets mobjMapUnits and mFullExtent, which are used below. If
            // that load throws, only a message box appears and mFullExtent stays null.
            mobjLayersOverlay = new LayerOverlayEX();
            this.LoadBingMapsLayer();
            // These settings replace the designer values. For example, the unit changes from
            // DecimalDegree to Meter and MinimumScale changes from 200 to 1000.
            mapLink.MapUnit = mobjMapUnits;
            mapLink.Cursor = global::System.Windows.Forms.Cursors.Hand;
            mapLink.Overlays.Add("LAYERS", mobjLayersOverlay);
            mapLink.BackColor = global::System.Drawing.Color.White;
            mapLink.MapResizeMode = ThinkGeo.MapSuite.Core.MapResizeMode.MaintainCurrentScaleOption1;
            mapLink.DrawingQuality = ThinkGeo.MapSuite.Core.DrawingQuality.HighQuality;
            mapLink.SmoothingMode = global::System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            mapLink.CompositingQuality = global::System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
            mapLink.ExtentOverlay.MouseWheelMode = ThinkGeo.MapSuite.DesktopEdition.MapMouseWheelMode.ZoomInOrOut;
            mapLink.MaximumScale = double.MaxValue;
            mapLink.MinimumScale = 1000.0;
            mapLink.ZoomLevelSnapping = ThinkGeo.MapSuite.DesktopEdition.ZoomLevelSnappingMode.FullScaleOfMap;
            mapLink.ExtentOverlay.RightClickDragMode = ThinkGeo.MapSuite.DesktopEdition.MapRightClickDragMode.ZoomInOrOut;
            mapLink.ExtentOverlay.PanMode = ThinkGeo.MapSuite.DesktopEdition.MapPanMode.Disabled;
            mapLink.CurrentExtent = mFullExtent;
            mapLink.Refresh();
        }

        private void LoadBingMapsLayer()
        {
            try
            {
                string appID = "YOUR_BING_MAPS_KEY";
                string cacheDirectory = global::System.Windows.Forms.Application.StartupPath + @"\Bingmaps";
                // The tile cache folder sits beside the executable and is created if it is absent.
                if (global::System.IO.Directory.Exists(cacheDirectory) == false) { global::System.IO.Directory.CreateDirectory(cacheDirectory); };
                BingMapsLayerEX objBingMapsLayer = new BingMapsLayerEX(appID, ThinkGeo.MapSuite.Core.BingMapsMapType.Hybrid, cacheDirectory);
                // Cached tiles are deleted on every load, so all tiles are fetched again from the
                // service.
                objBingMapsLayer.TileCache.ClearCache();
                string bingLayerName = "";
                objBingMapsLayer.Logo = null;
                objBingMapsLayer.Name = "Bing Maps";
                // The overlay key drops the spaces from the name, so "Bing Maps" becomes
                // "BingMapsLayer".
                bingLayerName = objBingMapsLayer.Name.Replace(" ", "") + "Layer";
                this.mobjLayersOverlay.Layers.Add(bingLayerName, objBingMapsLayer);
                // Moving the imagery to the bottom of the draw order keeps any other layers in
                // this overlay drawn above it.
                this.mobjLayersOverlay.Layers.MoveToBottom(bingLayerName);
                // Starting extent in meters, matching the unit set next; Form1_Load applies it as
                // CurrentExtent.
                this.mFullExtent = new ThinkGeo.MapSuite.Core.RectangleShape(-15084380.5844437, 5276411.31850397, -11644096.8502817, 3748285.28774829);

                mobjMapUnits = ThinkGeo.MapSuite.Core.GeographyUnit.Meter;
            }
            catch (global::System.Exception ex)
            {
                global::System.Windows.Forms.MessageBox.Show(ex.Message);
            }
        }

        private void mapLink_MouseWheel(object sender, global::System.Windows.Forms.MouseEventArgs e)
        {
            // A negative delta means the wheel turned toward the user. Each event zooms by 20
            // percent with no anchor point, so ZoomIN or ZoomOUT takes its scale branch.
            if (e.Delta < 0)
                this.ZoomOUT(20.0f);

            else
                this.ZoomIN(20.0f);
        }

        /// <summary>
        /// With a point, the percentage is rounded to an int for ZoomIntoCenter. Without one, the
        /// scale is divided by 1 plus the fraction, so 20 percent at scale 120000 gives 120000 /
        /// 1.2 = 100000.
        /// </summary>
        private void ZoomIN(float sngPercent, ThinkGeo.MapSuite.Core.PointShape objPoint = null)
        {
            if (!global::Microsoft.VisualBasic.Information.IsNothing(objPoint))
                this.mapLink.ZoomIntoCenter(checked((int)global::System.Math.Round(sngPercent)), objPoint);
            else
                this.mapLink.ZoomToScale(this.mapLink.CurrentScale / (1.0d + (sngPercent * 0.01d)));

            this.mapLink.Refresh();
        }

        /// <summary>
        /// Mirrors ZoomIN, but without a point the scale is multiplied instead. For example, 20
        /// percent at scale 100000 gives 120000, so one step out undoes one step in.
        /// </summary>
        private void ZoomOUT(float sngPercent, ThinkGeo.MapSuite.Core.PointShape objPoint = null)
        {
            if (!global::Microsoft.VisualBasic.Information.IsNothing(objPoint))
                this.mapLink.ZoomOutToCenter(checked((int)global::System.Math.Round(sngPercent)), objPoint);
            else
                this.mapLink.ZoomToScale(this.mapLink.CurrentScale * (1.0d + (sngPercent * 0.01d)));

            this.mapLink.Refresh();
        }

        [global::System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.mapLink = new global::ThinkGeo.MapSuite.DesktopEdition.WinformsMap();
            this.SuspendLayout();
            // 
            // mapLink
            // 
            this.mapLink.BackColor = global::System.Drawing.Color.White;
            this.mapLink.CompositingQuality = global::System.Drawing.Drawing2D.CompositingQuality.Default;
            this.mapLink.CurrentScale = 147647947.5d;
            this.mapLink.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.mapLink.DrawingQuality = global::ThinkGeo.MapSuite.Core.DrawingQuality.Default;
            this.mapLink.Location = new global::System.Drawing.Point(0, 0);
            this.mapLink.MapFocusMode = global::ThinkGeo.MapSuite.DesktopEdition.MapFocusMode.Mouse;
            this.mapLink.MapResizeMode = global::ThinkGeo.MapSuite.Core.MapResizeMode.MaintainCurrentExtent;
            this.mapLink.MapUnit = global::ThinkGeo.MapSuite.Core.GeographyUnit.DecimalDegree;
            this.mapLink.MaximumScale = 80000000000000.0d;
            this.mapLink.MinimumScale = 200.0d;
            this.mapLink.Name = "mapLink";
            this.mapLink.Size = new global::System.Drawing.Size(828, 547);
            this.mapLink.SmoothingMode = global::System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            this.mapLink.TabIndex = 9;
            this.mapLink.TextRenderingHint = global::System.Drawing.Text.TextRenderingHint.AntiAlias;
            this.mapLink.ThreadingMode = global::ThinkGeo.MapSuite.DesktopEdition.MapThreadingMode.None;
            this.mapLink.ZoomLevelSnapping = global::ThinkGeo.MapSuite.DesktopEdition.ZoomLevelSnappingMode.SixLevelsPerZoom;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new global::System.Drawing.Size(828, 547);
            this.Controls.Add(this.mapLink);
            this.Name = "Form1";
            this.Text = "Bing Server 2012 Issue";
            this.ResumeLayout(false);
        }
    }
}

namespace BingServer2012
{
    /// <summary>
    /// Bing tile layer whose drawing errors are painted onto the canvas rather than raised.
    /// </summary>
    public class BingMapsLayerEX : ThinkGeo.MapSuite.Core.BingMapsLayer
    {
        public BingMapsLayerEX(string applicationId, ThinkGeo.MapSuite.Core.BingMapsMapType mapType, string cacheDirectory) : base(applicationId, mapType, cacheDirectory)
        {
            base.DrawingExceptionMode = ThinkGeo.MapSuite.Core.DrawingExceptionMode.DrawException;
        }

        /// <summary>
        /// Draws the full exception text centred on the canvas in Arial 16, using red at alpha 120.
        /// </summary>
        protected override void DrawExceptionCore(ThinkGeo.MapSuite.Core.GeoCanvas canvas, global::System.Exception e)
        {
            canvas.DrawTextWithScreenCoordinate(e.ToString(), new ThinkGeo.MapSuite.Core.GeoFont("Arial", 16f), new ThinkGeo.MapSuite.Core.GeoSolidBrush(new ThinkGeo.MapSuite.Core.GeoColor(120, ThinkGeo.MapSuite.Core.GeoColor.StandardColors.Red)), canvas.Width / 2f, canvas.Height / 2f, ThinkGeo.MapSuite.Core.DrawingLevel.LevelOne);
        }
    }

    /// <summary>
    /// Overlay with the same exception drawing as BingMapsLayerEX, so failures at the overlay level
    /// also appear on the map.
    /// </summary>
    public class LayerOverlayEX : ThinkGeo.MapSuite.DesktopEdition.LayerOverlay
    {
        public LayerOverlayEX()
        {
            base.DrawingExceptionMode = ThinkGeo.MapSuite.Core.DrawingExceptionMode.DrawException;
        }

        protected override void DrawExceptionCore(ThinkGeo.MapSuite.Core.GeoCanvas canvas, global::System.Exception e)
        {
            canvas.DrawTextWithScreenCoordinate(e.ToString(), new ThinkGeo.MapSuite.Core.GeoFont("Arial", 16f), new ThinkGeo.MapSuite.Core.GeoSolidBrush(new ThinkGeo.MapSuite.Core.GeoColor(120, ThinkGeo.MapSuite.Core.GeoColor.StandardColors.Red)), canvas.Width / 2f, canvas.Height / 2f, ThinkGeo.MapSuite.Core.DrawingLevel.LevelOne);
        }
    }
}
