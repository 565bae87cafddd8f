// Stand-in for Map Suite's ThinkGeo.MapSuite.Core, which can't be had here: only the types and
// members that src/ calls, written from those calls. BingMapsLayer fetches its tiles from the
// tile service whose address BING_MAPS_TILE_URL gives (stubs/TileService stands in for it).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;

namespace ThinkGeo.MapSuite.Core
{
    public enum GeographyUnit { DecimalDegree, Meter }
    public enum BingMapsMapType { Hybrid }
    public enum MapResizeMode { MaintainCurrentExtent, MaintainCurrentScaleOption1 }
    public enum DrawingQuality { Default, HighQuality }
    public enum DrawingExceptionMode { ThrowException, DrawException }
    public enum DrawingLevel { LevelOne }

    /// <summary>
    /// This stub leaves the class empty, with no members. Map Suite's Proj4Projection converts
    /// shapes between two projections given as Proj4 strings.
    /// </summary>
    public class Proj4Projection
    {
    }

    public class PointShape
    {
        public PointShape(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
    }

    public class RectangleShape
    {
        public RectangleShape(double upperLeftX, double upperLeftY, double lowerRightX, double lowerRightY)
        {
            UpperLeftPoint = new PointShape(upperLeftX, upperLeftY);
            LowerRightPoint = new PointShape(lowerRightX, lowerRightY);
        }

        public PointShape UpperLeftPoint { get; private set; }
        public PointShape LowerRightPoint { get; private set; }
        public double Width { get { return LowerRightPoint.X - UpperLeftPoint.X; } }
        public double Height { get { return UpperLeftPoint.Y - LowerRightPoint.Y; } }

        public PointShape GetCenterPoint()
        {
            return new PointShape(UpperLeftPoint.X + Width / 2, LowerRightPoint.Y + Height / 2);
        }
    }

    public class GeoColor
    {
        internal readonly Color Color;

        private GeoColor(Color color)
        {
            Color = color;
        }

        public GeoColor(int alpha, GeoColor color) : this(Color.FromArgb(alpha, color.Color))
        {
        }

        public static class StandardColors
        {
            public static GeoColor Red { get { return new GeoColor(Color.Red); } }
        }
    }

    public class GeoFont
    {
        internal readonly Font Font;

        public GeoFont(string fontName, float size)
        {
            Font = new Font(fontName, size);
        }
    }

    public class GeoSolidBrush
    {
        internal readonly GeoColor Color;

        public GeoSolidBrush(GeoColor fillColor)
        {
            Color = fillColor;
        }
    }

    // Draws onto a Graphics the world extent given, scaled to Width x Height pixels.
    public class GeoCanvas
    {
        private readonly Graphics graphics;

        internal GeoCanvas(Graphics graphics, RectangleShape worldExtent, float width, float height)
        {
            this.graphics = graphics;
            CurrentWorldExtent = worldExtent;
            Width = width;
            Height = height;
        }

        public RectangleShape CurrentWorldExtent { get; private set; }
        public float Width { get; private set; }
        public float Height { get; private set; }

        public void DrawTextWithScreenCoordinate(string text, GeoFont font, GeoSolidBrush fillBrush, float x, float y, DrawingLevel drawingLevel)
        {
            SizeF size = graphics.MeasureString(text, font.Font);
            using (SolidBrush brush = new SolidBrush(fillBrush.Color.Color))
            {
                graphics.DrawString(text, font.Font, brush, x - size.Width / 2, y - size.Height / 2);
            }
        }

        internal void DrawWorldImage(Image image, RectangleShape worldRectangle)
        {
            double pixelsPerUnit = Width / CurrentWorldExtent.Width;
            graphics.DrawImage(image, (float)((worldRectangle.UpperLeftPoint.X - CurrentWorldExtent.UpperLeftPoint.X) * pixelsPerUnit), (float)((CurrentWorldExtent.UpperLeftPoint.Y - worldRectangle.UpperLeftPoint.Y) * pixelsPerUnit), (float)(worldRectangle.Width * pixelsPerUnit), (float)(worldRectangle.Height * pixelsPerUnit));
        }
    }

    public abstract class Layer
    {
        public string Name { get; set; }
        public DrawingExceptionMode DrawingExceptionMode { get; set; }

        internal void Draw(GeoCanvas canvas)
        {
            try
            {
                DrawCore(canvas);
            }
            catch (Exception e) when (DrawingExceptionMode == DrawingExceptionMode.DrawException)
            {
                DrawExceptionCore(canvas, e);
            }
        }

        protected abstract void DrawCore(GeoCanvas canvas);

        protected virtual void DrawExceptionCore(GeoCanvas canvas, Exception e)
        {
        }
    }

    // Items in the order they draw, each under a key.
    public class GeoCollection<T> : Collection<T>
    {
        private readonly List<string> keys = new List<string>();

        public T this[string key] { get { return this[keys.IndexOf(key)]; } }

        public void Add(string key, T item)
        {
            keys.Add(key);
            Add(item);
        }

        public void MoveToBottom(string key)
        {
            T item = this[key];
            RemoveAt(keys.IndexOf(key));
            keys.Remove(key);
            keys.Insert(0, key);
            Insert(0, item);
        }
    }

    public class FileBitmapTileCache
    {
        internal FileBitmapTileCache(string cacheDirectory)
        {
            CacheDirectory = cacheDirectory;
        }

        public string CacheDirectory { get; private set; }

        public void ClearCache()
        {
            foreach (string file in Directory.GetFiles(CacheDirectory))
                File.Delete(file);
        }
    }

    // Draws the 256-pixel spherical Mercator tiles of the Bing zoom level nearest the canvas's
    // resolution, each from the cache folder or else from the tile service.
    public class BingMapsLayer : Layer
    {
        private const double HalfWorld = Math.PI * 6378137;
        private readonly string applicationId;
        private readonly string mapTypeLetter;

        public BingMapsLayer(string applicationId, BingMapsMapType mapType, string cacheDirectory)
        {
            this.applicationId = applicationId;
            mapTypeLetter = mapType.ToString().Substring(0, 1).ToLowerInvariant();
            TileCache = new FileBitmapTileCache(cacheDirectory);
        }

        public FileBitmapTileCache TileCache { get; private set; }
        public Bitmap Logo { get; set; }

        protected override void DrawCore(GeoCanvas canvas)
        {
            RectangleShape extent = canvas.CurrentWorldExtent;
            int level = (int)Math.Round(Math.Log(2 * HalfWorld / 256 / (extent.Width / canvas.Width), 2));
            level = Math.Max(1, Math.Min(19, level));
            int lastTile = (1 << level) - 1;
            double tileSize = 2 * HalfWorld / (1 << level);
            for (int y = TileIndex(HalfWorld - extent.UpperLeftPoint.Y, tileSize, lastTile); y <= TileIndex(HalfWorld - extent.LowerRightPoint.Y, tileSize, lastTile); y++)
                for (int x = TileIndex(extent.UpperLeftPoint.X + HalfWorld, tileSize, lastTile); x <= TileIndex(extent.LowerRightPoint.X + HalfWorld, tileSize, lastTile); x++)
                    using (Image tile = GetTile(QuadKey(x, y, level)))
                        canvas.DrawWorldImage(tile, new RectangleShape(x * tileSize - HalfWorld, HalfWorld - y * tileSize, (x + 1) * tileSize - HalfWorld, HalfWorld - (y + 1) * tileSize));
        }

        private static int TileIndex(double metresFromEdge, double tileSize, int lastTile)
        {
            return Math.Max(0, Math.Min(lastTile, (int)Math.Floor(metresFromEdge / tileSize)));
        }

        private static string QuadKey(int x, int y, int level)
        {
            StringBuilder quadKey = new StringBuilder();
            for (int bit = level - 1; bit >= 0; bit--)
                quadKey.Append((char)('0' + ((x >> bit) & 1) + 2 * ((y >> bit) & 1)));
            return quadKey.ToString();
        }

        private Image GetTile(string quadKey)
        {
            string file = Path.Combine(TileCache.CacheDirectory, mapTypeLetter + quadKey + ".png");
            if (!File.Exists(file))
            {
                string service = Environment.GetEnvironmentVariable("BING_MAPS_TILE_URL");
                if (string.IsNullOrEmpty(service))
                    throw new InvalidOperationException("BING_MAPS_TILE_URL does not name the tile service.");
                using (WebClient client = new WebClient())
                    File.WriteAllBytes(file, client.DownloadData(service.TrimEnd('/') + "/tiles/" + mapTypeLetter + quadKey + ".png?key=" + Uri.EscapeDataString(applicationId)));
            }
            return Image.FromStream(new MemoryStream(File.ReadAllBytes(file)));
        }
    }
}
