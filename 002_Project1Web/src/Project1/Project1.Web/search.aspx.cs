/*
 * Answers requests with XML listings of photos or albums from the photo service. Page_Load copies
 * the q, n, t and id query parameters into fields on the first load. BindData then picks one of
 * three queries from t and id, and each query writes text/xml built from string templates inside
 * one root element. A request whose t is neither empty nor album gets no output. A failed query
 * yields whatever elements were built before the failure.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using Google.GData.Client;
using Google.GData.Photos;
using Google.GData.Extensions.MediaRss;
using Google.GData.Extensions;

namespace SilverlightApplication2.Web
{
    public class search : System.Web.UI.Page
    {
        /// <summary>
        /// Each field keeps its default unless a non-empty query parameter replaces it. On a
        /// postback no parameters are read, so q and id stay empty and n stays 20.
        /// </summary>
        public string t = "";
        public string q = "";
        public string n = "20";
        public string id = "";

        /// <summary>
        /// A single service instance on the page object, shared by the three query methods.
        /// </summary>
        public PicasaService service = new PicasaService("nasa");

        /// <summary>
        /// The root template wraps all generated elements, so a query with no entries still yields
        /// an empty, well-formed root.
        /// </summary>
        public string TEMPLATE_ROOT = "<?xml version=\"1.0\" encoding=\"utf-8\" ?><root>{0}</root>";
        /// <summary>
        /// The thumbnail address goes in as element text ({0}) and the full-size address goes in
        /// the bigurl attribute ({1}).
        /// </summary>
        public string template_url = "<url bigurl=\"{1}\">{0}</url>";
        public string template_album = "<album AlbumTitle=\"{0}\" Id=\"{1}\" ></album>";

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (!string.IsNullOrEmpty(Request.QueryString["q"]))
                {
                    this.q = Request.QueryString["q"];
                }

                if (!string.IsNullOrEmpty(Request.QueryString["n"]))
                {
                    this.n = Request.QueryString["n"];
                }

                if (!string.IsNullOrEmpty(Request.QueryString["t"]))
                {
                    this.t = Request.QueryString["t"];
                }

                if (!string.IsNullOrEmpty(Request.QueryString["id"]))
                {
                    this.id = Request.QueryString["id"];
                }
            }

            this.BindData();
        }

        /// <summary>
        /// The BindData is invoked on Page Loading
        /// </summary>
        private void BindData()
        {
            // An empty t with id set lists that album's photos, and an empty t without id lists
            // photos for q. A t equal to album lists albums.
            if (this.t == "")
            {
                if (this.id != "")
                {
                    this.GetPhotosByAlbum();
                }
                else
                {
                    this.GetPhotosByID();
                }
            }
            else
            {
                if (this.t == "album")
                {
                    this.GetAlbumByID();
                }
            }

        }

        /// <summary>
        /// GetPhotosByID is invoked on search
        /// </summary>
        private void GetPhotosByID()
        {
            Response.ContentType = "text/xml";
            PhotoQuery query = new PhotoQuery(PicasaQuery.CreatePicasaUri(this.q));

            // Int32.Parse runs before the try, so a non-numeric n throws out of the page instead
            // of producing an empty root.
            query.NumberToRetrieve = Int32.Parse(this.n);

            StringBuilder stringBuilder = new StringBuilder();
            // The empty catch turns any query or loop failure into a partial result. For example,
            // a failure on the third entry leaves two url elements inside the root.
            try
            {
                PicasaFeed feed = service.Query(query);
                foreach (PicasaEntry entry in feed.Entries)
                {
                    string p_url = entry.Media.Content.Url;
                    // Index 1 takes each entry's second thumbnail. An entry with fewer than two
                    // thumbnails throws, and the catch then ends the loop.
                    MediaThumbnail tn = entry.Media.Thumbnails[1];

                    stringBuilder.Append(string.Format(this.template_url, tn.Url, p_url));
                }
            }
            catch
            {

            }

            string xml_output = string.Format(TEMPLATE_ROOT, stringBuilder.ToString());

            Response.Write(xml_output);
        }

        /// <summary>
        /// GetPhotosByAlbum is invoked when searching the particular album ID
        /// </summary>
        private void GetPhotosByAlbum()
        {
            Response.ContentType = "text/xml";
            // Same flow as GetPhotosByID, except that the feed address is built from both q and
            // id.
            PhotoQuery query = new PhotoQuery(PicasaQuery.CreatePicasaUri(this.q, this.id));

            query.NumberToRetrieve = Int32.Parse(this.n);

            StringBuilder stringBuilder = new StringBuilder();
            try
            {
                PicasaFeed feed = service.Query(query);
                foreach (PicasaEntry entry in feed.Entries)
                {
                    string p_url = entry.Media.Content.Url;
                    MediaThumbnail tn = entry.Media.Thumbnails[1];

                    stringBuilder.Append(string.Format(this.template_url, tn.Url, p_url));
                }
            }
            catch
            {

            }

            string xml_output = string.Format(TEMPLATE_ROOT, stringBuilder.ToString());

            Response.Write(xml_output);

        }

        private string findLargestThumbnail(ExtensionCollection<MediaThumbnail> collection)
        {
            MediaThumbnail tn = null;
            int width = 0;
            foreach (MediaThumbnail mt in collection)
            {
                int cur_width = Int32.Parse(mt.Attributes["width"] as string);
                if (cur_width > width)
                {
                    tn = mt;
                    width = cur_width;
                }
            }

            return tn.Attributes["url"] as string;
        }

        /// <summary>
        /// GetAlbumByID is invoked to search album names
        /// </summary>
        private void GetAlbumByID()
        {
            Response.ContentType = "text/xml";
            // No NumberToRetrieve is set here, so n has no effect on album listings.
            AlbumQuery query = new AlbumQuery(PicasaQuery.CreatePicasaUri(this.q));


            StringBuilder stringBuilder = new StringBuilder();
            try
            {
                PicasaFeed feed = service.Query(query);
                foreach (PicasaEntry entry in feed.Entries)
                {
                    AlbumAccessor album = new AlbumAccessor(entry);

                    // Titles and ids are escaped so that characters such as & or quotes can't
                    // break the attribute values.
                    stringBuilder.Append(string.Format(this.template_album, System.Security.SecurityElement.Escape(album.AlbumTitle), System.Security.SecurityElement.Escape(album.Id)));
                }
            }
            catch
            {

            }

            string xml_output = string.Format(TEMPLATE_ROOT, stringBuilder.ToString());

            Response.Write(xml_output);
        }
    }
}
