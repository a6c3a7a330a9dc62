// The web part's jobs, through its pages as 002_Project1Web/start serves them
// with the sample store of stubs/PicasaServer, beside a user whose album title holds an ampersand.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using StbImageSharp;
using Xunit;

/// <summary>
/// Runs the web part once per test class: builds a temporary photo store, starts
/// 002_Project1Web/start on it and waits until search.aspx answers.
/// </summary>
public sealed class WebPart : IDisposable
{
    public readonly HttpClient Client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8088/") };
    private readonly Process start;
    private readonly string store = Directory.CreateTempSubdirectory().FullName;

    public WebPart()
    {
        string root = AppContext.BaseDirectory;
        // Walks up from the test binaries to the first folder holding 002_Project1Web, which also
        // holds stubs.
        while (!Directory.Exists(Path.Combine(root, "002_Project1Web")))
        {
            root = Path.GetDirectoryName(root);
        }
        // The sample store, and a user whose album title holds an ampersand.
        Directory.CreateSymbolicLink(Path.Combine(store, "demo"), Path.Combine(root, "stubs", "PicasaServer", "photos", "demo"));
        Directory.CreateDirectory(Path.Combine(store, "friends", "Tom & Jerry"));
        start = Process.Start("bash", Path.Combine(root, "002_Project1Web", "start") + " " + store);
        // Polls once a second with the empty search; the filter lets a failure through, ending the
        // constructor with it, once 180 retries have failed or start has exited.
        for (int second = 0; ; second++)
        {
            try
            {
                Client.GetAsync("search.aspx?q=").Result.EnsureSuccessStatusCode();
                return;
            }
            catch when (second < 180 && !start.HasExited)
            {
                Thread.Sleep(1000);
            }
        }
    }

    public string Get(string url)
    {
        return Client.GetStringAsync(url).Result;
    }

    public void Dispose()
    {
        // Kills start with its whole process tree, then deletes the store it served.
        start.Kill(true);
        Directory.Delete(store, true);
    }
}

/// <summary>
/// xUnit builds one WebPart for all these tests, so they share one running web part.
/// </summary>
public class WebJobsTests : IClassFixture<WebPart>
{
    private const string Pictures = "http://127.0.0.1:8090/pic/";
    private readonly WebPart web;

    public WebJobsTests(WebPart web)
    {
        this.web = web;
    }

    // Each photo of search.aspx's answer as "full picture > 144-pixel thumbnail", without the stand-in's address.
    private string[] Photos(string url)
    {
        return XDocument.Parse(web.Get(url)).Root.Elements("url")
            .Select(photo => photo.Attribute("bigurl").Value.Replace(Pictures, "") + " > " + photo.Value.Replace(Pictures, "")).ToArray();
    }

    [Fact]
    public async Task EmptyUserAnswersEmptyRoot()
    {
        HttpResponseMessage response = await web.Client.GetAsync("search.aspx?q=");

        Assert.Equal("text/xml", response.Content.Headers.ContentType.MediaType);
        Assert.EndsWith("<root></root>", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public void AlbumsOfUser()
    {
        XElement root = XDocument.Parse(web.Get("search.aspx?t=album&q=demo")).Root;

        Assert.Equal(new[] { "Pets/Pets", "Travel/Travel" }, root.Elements("album").Select(album => album.Attribute("AlbumTitle").Value + "/" + album.Attribute("Id").Value));
        // XDocument.Parse throws on a bare ampersand, so the page must escape this title.
        Assert.Equal("Tom & Jerry", XDocument.Parse(web.Get("search.aspx?t=album&q=friends")).Root.Element("album").Attribute("AlbumTitle").Value);
    }

    [Fact]
    public void PhotosOfAlbumAtMostN()
    {
        // Pets sorts as kitten, parrot, puppy; with n=2 only the first two may come back.
        Assert.Equal(new[] { "0/demo/Pets/kitten.jpg > 144/demo/Pets/kitten.jpg", "0/demo/Pets/parrot.jpg > 144/demo/Pets/parrot.jpg" },
            Photos("search.aspx?id=Pets&q=demo&n=2"));
    }

    [Fact]
    public void PhotosOfUserFromAllAlbums()
    {
        // n=20 exceeds the five photos, so all come back, Pets before Travel and sorted within
        // each; GetFileNameWithoutExtension of "0/demo/Pets/kitten.jpg > 144/demo/Pets/kitten.jpg"
        // gives kitten.
        Assert.Equal(new[] { "kitten", "parrot", "puppy", "beach", "mountain" },
            Photos("search.aspx?q=demo&n=20").Select(photo => Path.GetFileNameWithoutExtension(photo)));
    }

    // Three times, after three answers that are no picture: the page must give back its connection to the photo service,
    // of which Mono keeps two per host.
    [Fact]
    public async Task RemotePictureIsServedAsJpeg()
    {
        for (int call = 0; call < 3; call++)
        {
            Assert.Equal(HttpStatusCode.InternalServerError, (await web.Client.GetAsync("getRemotePic.aspx?url=" + Uri.EscapeDataString("http://127.0.0.1:8090/data/feed/api/user/demo?kind=album"))).StatusCode);
        }
        for (int call = 0; call < 3; call++)
        {
            HttpResponseMessage response = await web.Client.GetAsync("getRemotePic.aspx?url=" + Uri.EscapeDataString(Pictures + "144/demo/Travel/beach.jpg"));
            byte[] jpeg = await response.Content.ReadAsByteArrayAsync();
            ImageResult picture = ImageResult.FromMemory(jpeg);

            Assert.Equal("image/jpeg", response.Content.Headers.ContentType.MediaType);
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpeg.Take(2));
            Assert.Equal((144, 72), (picture.Width, picture.Height));
        }
        // Without url the page must answer success with an empty body, since GetStringAsync throws
        // on an error status.
        Assert.Equal("", web.Get("getRemotePic.aspx"));
        Assert.Equal(HttpStatusCode.Forbidden, (await web.Client.GetAsync("getRemotePic.aspx?url=" + Uri.EscapeDataString("http://localhost:8090/pic/144/demo/Travel/beach.jpg"))).StatusCode);
    }

    [Fact]
    public void DefaultListsPuppyThumbnailsBeforeItsForm()
    {
        string page = web.Get("Default.aspx");

        Assert.StartsWith(Pictures + "144/demo/Pets/puppy.jpg<", page);
        Assert.Contains("<form method=\"post\" action=\"Default.aspx\" id=\"form1\">", page);
    }
}
