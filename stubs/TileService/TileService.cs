// Stand-in for the Bing Maps tile service, which can't be had here. It serves on the prefix given
// (such as http://localhost:8099/): for /tiles/{map type letter}{quadkey}.png?key={application id}
// a 256x256 PNG placeholder with a border and the quadkey written on it, since the imagery can't
// be had; a request with no key gets 401.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Threading;

public static class TileService
{
    public static void Main(string[] args)
    {
        Start(args[0]);
        Thread.Sleep(Timeout.Infinite);
    }

    public static void Start(string prefix)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        new Thread(() => { while (true) Serve(listener.GetContext()); }) { IsBackground = true }.Start();
    }

    private static void Serve(HttpListenerContext context)
    {
        if (string.IsNullOrEmpty(context.Request.QueryString["key"]))
        {
            context.Response.StatusCode = 401;
            context.Response.Close();
            return;
        }
        string quadKey = Path.GetFileNameWithoutExtension(context.Request.Url.AbsolutePath).Substring(1);
        using (Bitmap tile = new Bitmap(256, 256))
        using (Graphics graphics = Graphics.FromImage(tile))
        using (MemoryStream png = new MemoryStream())
        {
            graphics.Clear(Color.LightSteelBlue);
            graphics.DrawRectangle(Pens.DimGray, 0, 0, 255, 255);
            graphics.DrawString(quadKey, SystemFonts.DefaultFont, Brushes.Black, 8, 8);
            tile.Save(png, ImageFormat.Png);
            context.Response.ContentType = "image/png";
            context.Response.Close(png.ToArray(), false);
        }
    }
}
