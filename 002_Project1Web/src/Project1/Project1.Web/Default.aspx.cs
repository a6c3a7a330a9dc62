/*
 * Asks the photo service for up to 10 entries matching "puppy" in the all-photos feed, then writes
 * each entry's second thumbnail URL into the response with no separator between them.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Google.GData.Client;
using Google.GData.Photos;
using Google.GData.Extensions.MediaRss;

namespace SilverlightApplication2.Web
{
    public partial class _Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            PicasaService service = new PicasaService("nasa");

            PhotoQuery query = new PhotoQuery("http://picasaweb.google.com/data/feed/api/all");
            query.Query = "puppy";

            query.NumberToRetrieve = 10;
            PicasaFeed feed = service.Query(query);
            foreach (PicasaEntry entry in feed.Entries)
            {
                // Index 1 is the second thumbnail listed for the entry, so an entry with fewer
                // than two thumbnails makes this indexer throw.
                MediaThumbnail mt = entry.Media.Thumbnails[1];
                Response.Write(mt.Url);
            }
        }
    }
}
