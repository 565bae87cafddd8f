/*
 * Checks Form1's map against the placeholder tile service, which is started once for the class on
 * a fixed local port. Open shows the form and takes the form's first control as the map. Draw
 * paints the map into a bitmap through DrawToBitmap, and Wheel turns the mouse wheel.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ThinkGeo.MapSuite.Core;
using ThinkGeo.MapSuite.DesktopEdition;
using Xunit;

// Each test opens Form1 as the program does, so that its Load builds the map, then works the map.
public class Form1Tests : IDisposable
{
    /// <summary>
    /// A static initializer, so the listener on this prefix starts only once, however many tests
    /// run.
    /// </summary>
    private static readonly string Service = StartTileService("http://localhost:8098/");
    private readonly BingServer2012.Form1 form = new BingServer2012.Form1();

    public Form1Tests()
    {
        // Set again for each test, because one test points the variable at a dead port.
        Environment.SetEnvironmentVariable("BING_MAPS_TILE_URL", Service);
    }

    public void Dispose()
    {
        form.Dispose();
    }

    private static string StartTileService(string prefix)
    {
        TileService.Start(prefix);
        return prefix;
    }

    private WinformsMap Open()
    {
        form.Show();
        return (WinformsMap)form.Controls[0];
    }

    private static Bitmap Draw(WinformsMap map)
    {
        Bitmap bitmap = new Bitmap(map.Width, map.Height);
        map.DrawToBitmap(bitmap, new Rectangle(0, 0, map.Width, map.Height));
        return bitmap;
    }

    private static void Wheel(WinformsMap map, int delta)
    {
        // OnMouseWheel is protected, so it is reached by reflection, and the call still goes to
        // the map's override. A delta of 120 is one notch.
        typeof(Control).GetMethod("OnMouseWheel", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(map, new object[] { new MouseEventArgs(MouseButtons.None, 0, 10, 10, delta) });
    }

    [Fact]
    public void LoadDrawsTheFullExtentWithTilesFetchedAfresh()
    {
        string cache = Path.Combine(Application.StartupPath, "Bingmaps");
        Directory.CreateDirectory(cache);
        // A stale file under the name the layer caches this tile by, the map-type letter h then
        // the quadkey. The test expects it to be fetched again.
        File.WriteAllText(Path.Combine(cache, "h02301.png"), "stale");

        WinformsMap map = Open();

        Assert.Equal(GeographyUnit.Meter, map.MapUnit);
        Assert.Same(map.Overlays["LAYERS"].Layers["BingMapsLayer"], map.Overlays["LAYERS"].Layers[0]);
        Bitmap bitmap = Draw(map);
        // 02301 is the level 5 tile at the full extent's centre, fetched again after the stale one was cleared.
        Assert.Equal(Color.LightSteelBlue.ToArgb(), bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2).ToArgb());
        Assert.NotEqual("stale", File.ReadAllText(Path.Combine(cache, "h02301.png")));
    }

    [Fact]
    public void WheelZoomsTwentyPercentEachWayAndNoCloserThanScale1000()
    {
        WinformsMap map = Open();
        double scale = map.CurrentScale;

        Wheel(map, -120);
        // One notch back zooms out 20 percent, so the scale is multiplied by 1.2. One notch
        // forward divides it by 1.2 again.
        Assert.Equal(scale * 1.2, map.CurrentScale, scale * 1e-9);
        Wheel(map, 120);
        Assert.Equal(scale, map.CurrentScale, scale * 1e-9);
        // Eighty notches forward would divide the scale by 1.2^80, about 2.2 million, so the scale
        // is expected to stop at the floor of 1000.
        for (int i = 0; i < 80; i++)
            Wheel(map, 120);
        Assert.Equal(1000, map.CurrentScale, 1e-6);
    }

    [Fact]
    public void DrawingFailuresShowInRedAtTheCentre()
    {
        // Nothing listens on port 1, so every tile fetch fails.
        Environment.SetEnvironmentVariable("BING_MAPS_TILE_URL", "http://localhost:1/");
        WinformsMap map = Open();

        Assert.True(RedPixelsAtCentre(Draw(map)) > 100);
        // A failure that the layer lets through is drawn by the overlay.
        map.Overlays["LAYERS"].Layers[0].DrawingExceptionMode = DrawingExceptionMode.ThrowException;
        Assert.True(RedPixelsAtCentre(Draw(map)) > 100);
    }

    private static int RedPixelsAtCentre(Bitmap bitmap)
    {
        int red = 0;
        // Scans 300 by 80 pixels about the centre, counting strongly red ones. GetPixel throws if
        // the map is smaller than that.
        for (int x = bitmap.Width / 2 - 150; x < bitmap.Width / 2 + 150; x++)
            for (int y = bitmap.Height / 2 - 40; y < bitmap.Height / 2 + 40; y++)
            {
                Color pixel = bitmap.GetPixel(x, y);
                if (pixel.R > 200 && pixel.R - pixel.G > 60 && pixel.R - pixel.B > 60)
                    red++;
            }
        return red;
    }
}
