/*
 * Plain data holder for one image address, kept as a string.
 */
namespace SilverlightApplication2
{
    public class Photo
    {
        private string _url;

        public string url
        {
            get { return _url; }
            set { _url = value; }
        }
    }
}
