/*
 * Fetches a remote image for the caller and returns it as JPEG. The address comes from the url
 * query parameter. A request without that parameter gets an empty response, and a url whose host
 * is not listed gets status 403.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SilverlightApplication2.Web
{
    public class getRemotePic : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Request.QueryString["url"]))
            {
                this.getPic(Request.QueryString["url"]);
            }
        }

        public void getPic(string url)
        {
            // only the photo service's picture hosts (Web.config's pictureHosts), not any address a caller names
            if (!System.Web.Configuration.WebConfigurationManager.AppSettings["pictureHosts"].Split(',').Contains(new Uri(url).GetLeftPart(UriPartial.Authority)))
            {
                Response.StatusCode = 403;
                return;
            }
            System.Net.WebRequest request = System.Net.WebRequest.Create(url);
            using (System.Net.WebResponse response = request.GetResponse())
            {
                System.IO.Stream responseStream = response.GetResponseStream();
                // drawing
                System.Drawing.Image newImage = System.Drawing.Image.FromStream(responseStream);

                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                // Re-encoding means the reply is always JPEG, whatever format the remote host
                // sent. A body that isn't a readable image makes FromStream throw before this
                // point.
                newImage.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                // ClearContent drops any output buffered so far, so the body holds only the image
                // bytes.
                Response.ClearContent();
                Response.ContentType = "image/jpeg";
                Response.BinaryWrite(ms.ToArray());
            }
        }
    }
}
