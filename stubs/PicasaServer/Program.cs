// Stand-in for the Picasa Web Albums service, which can no longer be had. It serves the feeds of
// its Data API, and the pictures they name, from a folder of photos USER/ALBUM/FILE.jpg.
// Usage: mono PicasaServer.exe PORT FOLDER  (listens on http://127.0.0.1:PORT/)
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

class PicasaServer
{
    static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
    static readonly XNamespace Photo = "http://schemas.google.com/photos/2007";
    static readonly XNamespace Media = "http://search.yahoo.com/mrss/";
    static readonly int[] ThumbnailSizes = { 72, 144, 288 };
    static string address;
    static string store;

    static void Main(string[] args)
    {
        address = "http://127.0.0.1:" + args[0] + "/";
        store = Path.GetFullPath(args[1]);
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(address);
        listener.Start();
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                Answer(context.Request, context.Response);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }
    }

    static void Answer(HttpListenerRequest request, HttpListenerResponse response)
    {
        string[] path = request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
        string feed = string.Join("/", path.Take(4));
        string q = request.QueryString["q"];
        IEnumerable<XElement> entries = null;
        if (feed == "data/feed/api/all" && path.Length == 4)
        {
            entries = Photos(Folders(store).SelectMany(Folders), q);
        }
        else if (feed == "data/feed/api/user" && path.Length == 5 && Directory.Exists(Path.Combine(store, path[4])))
        {
            string user = Path.Combine(store, path[4]);
            // Album entries here carry only a title and a gphoto:id, both the folder name, while
            // the service's album entries carried more, such as gphoto:numphotos and a media:group
            // with a cover thumbnail.
            entries = request.QueryString["kind"] == "album"
                ? Folders(user).Select(album => new XElement(Atom + "entry", new XElement(Atom + "title", Path.GetFileName(album)), new XElement(Photo + "id", Path.GetFileName(album))))
                : Photos(Folders(user), q);
        }
        else if (feed == "data/feed/api/user" && path.Length == 7 && path[5] == "albumid" && Directory.Exists(Path.Combine(store, path[4], path[6])))
        {
            entries = Photos(new[] { Path.Combine(store, path[4], path[6]) }, q);
        }
        else if (path.Length == 5 && path[0] == "pic" && File.Exists(Path.Combine(store, path[2], path[3], path[4])))
        {
            response.ContentType = "image/jpeg";
            Write(response, Picture(Path.Combine(store, path[2], path[3], path[4]), int.Parse(path[1])));
            return;
        }

        if (entries == null)
        {
            response.StatusCode = 404;
            return;
        }
        int maxResults;
        if (int.TryParse(request.QueryString["max-results"], out maxResults))
        {
            entries = entries.Take(maxResults);
        }
        XElement atom = new XElement(Atom + "feed", new XAttribute(XNamespace.Xmlns + "gphoto", Photo), new XAttribute(XNamespace.Xmlns + "media", Media), entries);
        MemoryStream xml = new MemoryStream();
        atom.Save(xml);
        response.ContentType = "application/atom+xml; charset=utf-8";
        Write(response, xml.ToArray());
    }

    static IEnumerable<string> Folders(string folder)
    {
        return Directory.GetDirectories(folder).OrderBy(name => name, StringComparer.Ordinal);
    }

    // The photos of the albums, only those whose title holds q when there is one.
    static IEnumerable<XElement> Photos(IEnumerable<string> albums, string q)
    {
        // Here q is matched only against the file name, ignoring case, whereas the service
        // searched the text of photos, such as captions and tags.
        return albums.SelectMany(album => Directory.GetFiles(album, "*.jpg").OrderBy(name => name, StringComparer.Ordinal))
            .Where(file => string.IsNullOrEmpty(q) || Path.GetFileNameWithoutExtension(file).IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0)
            .Select(PhotoEntry);
    }

    static XElement PhotoEntry(string file)
    {
        string picture = string.Join("/", file.Substring(store.Length + 1).Split(Path.DirectorySeparatorChar).Select(Uri.EscapeDataString));
        using (Image image = Image.FromFile(file))
        {
            XElement group = new XElement(Media + "group", Element("content", address + "pic/0/" + picture, image.Size, new XAttribute("type", "image/jpeg")));
            foreach (int size in ThumbnailSizes)
            {
                group.Add(Element("thumbnail", address + "pic/" + size + "/" + picture, Scale(image.Size, size)));
            }
            // Photo entries carry no gphoto:id here, unlike the service's, so a PicasaEntry read
            // from this feed has a null Id.
            return new XElement(Atom + "entry", new XElement(Atom + "title", Path.GetFileNameWithoutExtension(file)), group);
        }
    }

    static XElement Element(string name, string url, Size size, params XAttribute[] more)
    {
        return new XElement(Media + name, new XAttribute("url", url), new XAttribute("width", size.Width), new XAttribute("height", size.Height), more);
    }

    // The size whose longer side is longSide.
    static Size Scale(Size size, int longSide)
    {
        int longer = Math.Max(size.Width, size.Height);
        return new Size(Math.Max(1, size.Width * longSide / longer), Math.Max(1, size.Height * longSide / longer));
    }

    static byte[] Picture(string file, int longSide)
    {
        if (longSide == 0)
        {
            return File.ReadAllBytes(file);
        }
        using (Image image = Image.FromFile(file))
        using (Bitmap thumbnail = new Bitmap(image, Scale(image.Size, longSide)))
        {
            MemoryStream jpeg = new MemoryStream();
            thumbnail.Save(jpeg, ImageFormat.Jpeg);
            return jpeg.ToArray();
        }
    }

    static void Write(HttpListenerResponse response, byte[] body)
    {
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
    }
}
