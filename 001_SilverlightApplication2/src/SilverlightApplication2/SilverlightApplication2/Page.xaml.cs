/*
 * Lays image thumbnails out in a scatter view, taken either from twenty bundled card images or
 * from a server-side search. Fetching albums requests search.aspx with the search text and count,
 * parses the returned album elements into the album list and switches to the photo state. Fetching
 * photos repeats the request with the chosen album Id and parses url elements instead. Both image
 * sources build a fresh items list and start a 50 ms timer that adds one thumbnail, paired with a
 * new Shadow, per tick until the list is used up. The page also sizes itself to the plugin's
 * content area on resize and full-screen changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;
using ScatterView;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Browser;

namespace SilverlightApplication2
{
    public partial class Page : UserControl
    {
        /// <summary>
        /// Index in items of the next thumbnail the timer will add; set to 0 before each batch and
        /// again after the last one is added.
        /// </summary>
        private int addIndex = 0;
        /// <summary>
        /// Ticks every 50 ms while a batch is being added, one item per tick, so a 20-image batch
        /// takes about a second.
        /// </summary>
        private DispatcherTimer _AddTimer;
        private WebClient client;

        public Page()
        {
            InitializeComponent();

            _AddTimer = new DispatcherTimer();

            _AddTimer.Interval = TimeSpan.FromMilliseconds(50);

            _AddTimer.Tick += new EventHandler(_AddTimer_Tick);

            // Both handlers call ResizeFrame, so the page tracks the host content size.
            App.Current.Host.Content.Resized += new EventHandler(Content_Resized);
            App.Current.Host.Content.FullScreenChanged +=new EventHandler(Content_FullScreenChanged);

            this.Loaded += new RoutedEventHandler(Page_Loaded);

            btnShuffle.Click += new RoutedEventHandler(btnShuffle_Click);

            btnClearAll.Click +=new RoutedEventHandler(btnClearAll_Click);

            btnGetTarot.Click += new RoutedEventHandler(btnGetTarot_Click);

            btnGetPhotos.Click += new RoutedEventHandler(btnGetPhotos_Click);

            btnGetData.Click += new RoutedEventHandler(btnGetData_Click);

            btnBack.Click += new RoutedEventHandler(btnBack_Click);

            // Starts in the state for entering search text; PhotoState is entered only once at
            // least one album arrives.
            VisualStateManager.GoToState(this, "UserStatus", true);
        }

        void btnBack_Click(object sender, RoutedEventArgs e)
        {
            VisualStateManager.GoToState(this, "UserStatus", true);
        }

        void btnGetData_Click(object sender, RoutedEventArgs e)
        {
            WebClient clientData = new WebClient();
            // The relative path resolves against the hosting HTML page's address, and the search
            // text and count are appended as typed.
            clientData.DownloadStringAsync(new Uri(HtmlPage.Document.DocumentUri , "search.aspx?t=album&q=" + txtGoogle.Text + "&n=" + txtNum.Text));
            clientData.DownloadStringCompleted += new DownloadStringCompletedEventHandler(clientData_DownloadStringCompleted);
            trace("获取相册");
        }

        void clientData_DownloadStringCompleted(object sender,DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                trace("获取相册失败");
                return;
            }
            // Each album element must carry both Id and AlbumTitle attributes, because Attribute
            // returns null for a missing one before Value is read.
            XmlReader reader = XmlReader.Create(new StringReader(e.Result));
            XDocument xml = XDocument.Load(reader);
            listAlbum = (from query in xml.Descendants("album")
                         select new Album
                         {
                             Id = query.Attribute("Id").Value,
                             AlbumTitle = query.Attribute("AlbumTitle").Value
                         }).ToList<Album>(); 

            // btnGetPhotos_Click later reads the selected Album back from this combo box.
            cbAlbum.ItemsSource = listAlbum;
            txtUser.Text = txtGoogle.Text;
            trace("相册获取完毕");
            // With zero albums the visual state stays as it is and only the status text changes.
            if (listAlbum.Count > 0)
            {
                VisualStateManager.GoToState(this, "PhotoState", true);            
            }
        }

        void btnGetPhotos_Click(object sender, RoutedEventArgs e)
        {
            if (cbAlbum.SelectedItem != null)
            {
                WebClient client = new WebClient();
                // Only the album Id goes through Uri.EscapeDataString; the search text and count
                // are appended unescaped.
                client.DownloadStringAsync(new Uri(HtmlPage.Document.DocumentUri, "search.aspx?id=" + Uri.EscapeDataString((cbAlbum.SelectedItem as Album).Id) + "&q=" + txtGoogle.Text + "&n=" + txtNum.Text));
                client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(client_DownloadStringCompleted);
                trace("开始搜索");
            }
            else
            {
                trace("请选择相册");
            }
        }

        void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {           
            if (e.Error != null)
            {
                trace("搜索失败");
                return;
            }
            XmlReader reader = XmlReader.Create(new StringReader(e.Result));
            // Descendants searches every depth, so each url element anywhere in the reply becomes
            // one Photo, in document order.
            XDocument xml = XDocument.Load(reader);
            //取出url标签的值   
            listPhoto = (from query in xml.Descendants("url")
                         select new Photo{
                             url = query.Value
                         }).ToList<Photo>();
            // Clearing the view and starting a new list means the timer adds only this result set.
            this.xScatterView.RemoveAllChildren();

            this.items = new List<FrameworkElement>();


            foreach (var photo in listPhoto)
            {
                // Each url value must be an absolute address, since the single-argument Uri
                // constructor rejects relative strings.
                Uri uri = new Uri(photo.url);
                ImageSource image = new BitmapImage(uri);

                Thumbnail thumbnail = new Thumbnail();
                thumbnail.ThumbnailImage.Source = image;

                items.Add(thumbnail);
            }
            addIndex = 0;

            // An empty result never starts the timer, which matters because _AddTimer_Tick indexes
            // items without a length check.
            if (items.Count > 0)
            {
                _AddTimer.Start();
                trace("添加图片");
            }
            else
            {
                trace("未搜索到结果");
            }
        }

        /// <summary>
        /// Latest parsed results; each completed request replaces the whole list.
        /// </summary>
        public List<Photo> listPhoto;

        public List<Album> listAlbum;

        /// <summary>
        /// Shows one status message, replacing whatever was shown before.
        /// </summary>
        public void trace(string str)
        {
            this.txtStatus.Text = str;
        }

        void btnGetTarot_Click(object sender, RoutedEventArgs e)
        {
            this.xScatterView.RemoveAllChildren();

            this.items = new List<FrameworkElement>();

            // Loads the bundled resources img/1.jpg through img/20.jpg, so n runs 1 to 20 and
            // twenty thumbnails are queued.
            for (int n = 1; n < 21; n++)
            {
                StreamResourceInfo resource = Application.GetResourceStream(new Uri("SilverlightApplication2;component/img/" + n + ".jpg", UriKind.Relative));
                BitmapImage image = new BitmapImage();
                // The image is read from the resource stream rather than from a URI as the search
                // photos are.
                image.SetSource(resource.Stream);
                
                Thumbnail thumbnail = new Thumbnail();
                thumbnail.ThumbnailImage.Source = image;

                items.Add(thumbnail); 
            }

            addIndex = 0;

            // Here items always holds twenty entries, so the timer always starts.
            if (items.Count > 0)
            {
                _AddTimer.Start();
                trace("添加图片");
            }
        }

        void btnClearAll_Click(object sender, RoutedEventArgs e)
        {
            // Only the view is cleared; items and addIndex keep their values.
            this.xScatterView.RemoveAllChildren();
            trace("清除完毕");
        }

        void btnShuffle_Click(object sender, RoutedEventArgs e)
        {
            this.xScatterView.ShuffeView();
            trace("随即完毕");
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Thumbnails queued for the current batch, replaced by each image load and read by the
        /// timer tick.
        /// </summary>
        List<FrameworkElement> items;

        void _AddTimer_Tick(object sender, EventArgs e)
        {
            // Each item gets its own new Shadow, handed to the scatter view together with it.
            Shadow shadow = new Shadow();

            this.xScatterView.AddChild(items[addIndex],shadow);
            
            addIndex++;

            // With 20 items, the tick that adds items[19] raises addIndex to 20, which exceeds 19,
            // so the timer stops and addIndex returns to 0.
            if (addIndex > items.Count - 1)
            {
                addIndex = 0;
                _AddTimer.Stop();
                trace("添加图片完毕");
            }
        }

        void Content_FullScreenChanged(object sender, EventArgs e)
        {
            ResizeFrame();
        }

        void Content_Resized(object sender, EventArgs e)
        {
            ResizeFrame();
        }

        void ResizeFrame()
        {
            // Explicit Width and Height are taken from the plugin's current content size, so the
            // page follows browser resizes and full-screen switches.
            this.Width = Application.Current.Host.Content.ActualWidth;
            this.Height = Application.Current.Host.Content.ActualHeight;
        }
    }
}
