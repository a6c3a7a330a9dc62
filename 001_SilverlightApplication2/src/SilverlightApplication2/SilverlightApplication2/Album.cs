/*
 * Plain data holder for an album's Id and AlbumTitle strings, each a get/set property over a
 * private field.
 */
namespace SilverlightApplication2
{
    public class Album
    {
        private string _AlbumTitle;
        private string _Id;

        public string AlbumTitle
        {
            get { return _AlbumTitle; }
            set { _AlbumTitle = value; }
        }

        public string Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
    }
}
