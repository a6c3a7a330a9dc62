// Stand-in for the Google.GData client library (Picasa Web Albums Data API), which no registry serves here.
// Only what the web part calls: a query is sent as an HTTP GET and its Atom answer is read;
// an HTTP error comes back as the WebException of GetResponse.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using Google.GData.Extensions;
using Google.GData.Extensions.MediaRss;

namespace Google.GData.Client
{
    public class FeedQuery
    {
        public string Query;
        public int NumberToRetrieve;
    }
}

namespace Google.GData.Extensions
{
    public class ExtensionCollection<T> : List<T>
    {
    }

    public class ExtensionBase
    {
        public Hashtable Attributes = new Hashtable();

        public string Url
        {
            get { return Attributes["url"] as string; }
        }

        internal static T From<T>(XElement element) where T : ExtensionBase, new()
        {
            T extension = new T();
            foreach (XAttribute attribute in element.Attributes())
            {
                extension.Attributes[attribute.Name.LocalName] = attribute.Value;
            }
            return extension;
        }
    }
}

namespace Google.GData.Extensions.MediaRss
{
    public class MediaContent : ExtensionBase
    {
    }

    public class MediaThumbnail : ExtensionBase
    {
    }

    public class MediaGroup
    {
        public MediaContent Content;
        public ExtensionCollection<MediaThumbnail> Thumbnails = new ExtensionCollection<MediaThumbnail>();
    }
}

namespace Google.GData.Photos
{
    using Google.GData.Client;

    public class PicasaQuery : FeedQuery
    {
        private string uri;
        private string kind;

        public PicasaQuery(string uri, string kind)
        {
            this.uri = uri;
            this.kind = kind;
        }

        public static string CreatePicasaUri(string user)
        {
            return "http://picasaweb.google.com/data/feed/api/user/" + System.Uri.EscapeDataString(user);
        }

        public static string CreatePicasaUri(string user, string albumId)
        {
            return CreatePicasaUri(user) + "/albumid/" + System.Uri.EscapeDataString(albumId);
        }

        internal string Uri
        {
            get
            {
                string uri = this.uri + "?kind=" + kind;
                if (NumberToRetrieve > 0)
                {
                    uri += "&max-results=" + NumberToRetrieve;
                }
                if (!string.IsNullOrEmpty(Query))
                {
                    uri += "&q=" + System.Uri.EscapeDataString(Query);
                }
                return uri;
            }
        }
    }

    public class PhotoQuery : PicasaQuery
    {
        public PhotoQuery(string uri) : base(uri, "photo") { }
    }

    public class AlbumQuery : PicasaQuery
    {
        public AlbumQuery(string uri) : base(uri, "album") { }
    }

    public class PicasaService
    {
        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace Photo = "http://schemas.google.com/photos/2007";
        private static readonly XNamespace Media = "http://search.yahoo.com/mrss/";

        /// <summary>
        /// The application name is dropped in this stub, while the GData client library sends it in
        /// the User-Agent header of each request.
        /// </summary>
        public PicasaService(string applicationName)
        {
        }

        public PicasaFeed Query(PicasaQuery query)
        {
            XDocument atom;
            using (WebResponse response = WebRequest.Create(query.Uri).GetResponse())
            {
                atom = XDocument.Load(response.GetResponseStream());
            }

            PicasaFeed feed = new PicasaFeed();
            foreach (XElement entry in atom.Root.Elements(Atom + "entry"))
            {
                PicasaEntry picasaEntry = new PicasaEntry();
                picasaEntry.Title = (string)entry.Element(Atom + "title");
                picasaEntry.Id = (string)entry.Element(Photo + "id");
                XElement group = entry.Element(Media + "group");
                if (group != null)
                {
                    picasaEntry.Media.Content = ExtensionBase.From<MediaContent>(group.Element(Media + "content"));
                    picasaEntry.Media.Thumbnails.AddRange(group.Elements(Media + "thumbnail").Select(ExtensionBase.From<MediaThumbnail>));
                }
                feed.Entries.Add(picasaEntry);
            }
            return feed;
        }
    }

    public class PicasaFeed
    {
        public List<PicasaEntry> Entries = new List<PicasaEntry>();
    }

    public class PicasaEntry
    {
        internal string Title;
        internal string Id;
        public MediaGroup Media = new MediaGroup();
    }

    public class AlbumAccessor
    {
        private PicasaEntry entry;

        public AlbumAccessor(PicasaEntry entry)
        {
            this.entry = entry;
        }

        public string AlbumTitle
        {
            get { return entry.Title; }
        }

        public string Id
        {
            get { return entry.Id; }
        }
    }
}
