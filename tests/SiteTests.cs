/*
 * Drives the running site over HTTP the way the viewer page does. A test uploads a test PDF under
 * a fresh guid, posts JSON to the .axd handlers, and checks the images they write under the site
 * folder by their pixel sizes. One Site is shared by every test in the class through
 * IClassFixture, and each test uploads under its own guid so their folders do not collide. The
 * last test adds a temporary page that calls the viewer control's server methods.
 */
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    public class SiteTests : IClassFixture<Site>
    {
        private readonly Site _site;

        public SiteTests(Site site)
        {
            _site = site;
        }

        /// <summary>
        /// Sends the JSON as a plain StringContent body and returns the response text.
        /// </summary>
        private Task<string> Post(string strPath, string strJson)
        {
            return _site.Post(strPath, new StringContent(strJson));
        }

        private static Size SizeOf(string strPath)
        {
            using (Image image = Image.FromFile(Path.Combine(Site.Root, strPath)))
            {
                return image.Size;
            }
        }

        [Fact]
        public async Task RootRendersIframeOntoViewerPage()
        {
            // Reads the viewer iframe's src from the root page, then fetches it to check that it
            // serves HTML referring to the upload handler.
            string strSrc = Regex.Match(await _site.Http.GetStringAsync(""), "<iframe id=WebDocumentViewer1 src=(\\S+)").Groups[1].Value;
            Assert.StartsWith("/WebResource.axd?d=", strSrc);
            Assert.Contains("?OpenBtn=1&", strSrc);
            Assert.Contains("&DispThumbBtn=1&", strSrc);
            HttpResponseMessage viewer = await _site.Http.GetAsync(strSrc);
            Assert.Equal(HttpStatusCode.OK, viewer.StatusCode);
            Assert.Equal("text/html", viewer.Content.Headers.ContentType.MediaType);
            Assert.Contains("WebDocViewerHttpHandlerUpload.axd", await viewer.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task OpenedDocumentConvertsIntoPageImages()
        {
            string strGuid = await _site.Upload("Doc.PDF");
            await Post("WebDocViewerHttpHandlerConvertImage.axd",
                       "{\"strInputFile\":\"Doc.PDF\",\"strOutputType\":\"JPEG\",\"iPDFScale\":1.3,\"strGuid\":\"" + strGuid + "\"}");
            Assert.Equal("2", await Post("WebDocViewerHttpHandlerGetDocPages.axd", "{\"strGuid\":\"" + strGuid + "\"}"));
            // The upload named Doc.PDF is stored with a lowercase extension.
            Assert.True(File.Exists(Path.Combine(Site.Root, "uploads", strGuid, "Doc.pdf")));
            // Thumbnail sizes are not the page size times 1.3; thumbnail 1 is checked by height
            // only.
            Assert.Equal(518, SizeOf("smallimage/" + strGuid + "/thumbnail1.jpg").Height);
            Assert.Equal(new Size(390, 98), SizeOf("smallimage/" + strGuid + "/thumbnail2.jpg"));
            // At iPDFScale 1.3, page 2 (400 x 100 points) becomes 520 x 130, and the rotated copy
            // swaps that to 130 x 520.
            Assert.Equal(new Size(520, 130), SizeOf("bigimage/" + strGuid + "/2.jpg"));
            Assert.Equal(new Size(130, 520), SizeOf("rotatedimage/" + strGuid + "/2.jpg"));
        }

        [Fact]
        public async Task SaveExportsPageForDownload()
        {
            string strGuid = await _site.Upload("doc.pdf");
            await Post("WebDocViewerHttpHandlerExportImage.axd", "{\"strInputFile\":\"doc.pdf\",\"strOutputFileName\":\"page2.jpg\",\"iPDFScale\":1.3,"
                       + "\"iPDFStartPage\":2,\"iPDFEndPage\":2,\"strGuid\":\"" + strGuid + "\"}");
            // The export lands under output/<guid>, where the site serves it for download; page 2
            // alone at 1.3 gives 520 x 130.
            using (Image image = Image.FromStream(await _site.Http.GetStreamAsync("output/" + strGuid + "/page2.jpg")))
            {
                Assert.Equal(new Size(520, 130), image.Size);
            }
        }

        [Fact]
        public async Task PathsOutsideTheirFoldersAreRefused()
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            form.Add(new StringContent("../x"), "extraParam");
            // An upload whose guid field holds a relative path gets 400, and page counts asked for
            // a path or an unknown guid come back as 0.
            Assert.Equal(HttpStatusCode.BadRequest, (await _site.Http.PostAsync("WebDocViewerHttpHandlerUpload.axd", form)).StatusCode);
            Assert.Equal("0", await Post("WebDocViewerHttpHandlerGetDocPages.axd", "{\"strGuid\":\"../..\"}"));
            Assert.Equal("0", await Post("WebDocViewerHttpHandlerGetDocPages.axd", "{\"strGuid\":\"unknown\"}"));
        }

        [Fact]
        public async Task HostPageLoadsImageAndClearsAll()
        {
            string strPage = Path.Combine(Site.Root, "calls.aspx");
            // The site compiles this page on request; it either calls ClearAll or prints
            // LoadImage's result followed by the current guid.
            File.WriteAllText(strPage, "<%@ Page Language=\"C#\" %><% var v = new WebDocViewerControl.WebDocumentViewer(); "
                + "if (Request[\"clear\"] != null) v.ClearAll(); else Response.Write(v.LoadImage(Request[\"guid\"], Request[\"file\"]) + \" \" + v.GetCurrentGUID()); %>");
            try
            {
                string strGuid = await _site.Upload("doc.pdf");
                // A separate HttpClient keeps its own cookies, so the site treats it as another
                // user, and each client then sees the guid of its own latest upload.
                using (HttpClient other = new HttpClient { BaseAddress = _site.Http.BaseAddress })
                {
                    string strOther = await _site.Upload("doc.pdf", null, other);
                    // An empty guid makes LoadImage return False, while GetCurrentGUID still
                    // reports the caller's last upload.
                    Assert.Equal("False " + strOther, await other.GetStringAsync("calls.aspx?guid=&file=doc.pdf"));
                }
                Assert.Equal("False " + strGuid, await _site.Http.GetStringAsync("calls.aspx?guid=&file=doc.pdf"));
                // A file name that is not in the guid's folder also fails.
                Assert.Equal("False " + strGuid, await _site.Http.GetStringAsync("calls.aspx?guid=" + strGuid + "&file=none.pdf"));
                Assert.Equal("True " + strGuid, await _site.Http.GetStringAsync("calls.aspx?guid=" + strGuid + "&file=doc.pdf"));
                // Loading doc.pdf succeeds and renders page 1 (200 x 300) at 1.3, giving 260 x
                // 390.
                Assert.Equal(new Size(260, 390), SizeOf("bigimage/" + strGuid + "/1.jpg"));
                string strEncrypted = await _site.Upload("enc.pdf", TestPdf.Encrypted);
                // The encrypted copy cannot be loaded without a password.
                Assert.Equal("False " + strEncrypted, await _site.Http.GetStringAsync("calls.aspx?guid=" + strEncrypted + "&file=enc.pdf"));

                await _site.Http.GetStringAsync("calls.aspx?clear=1");
                foreach (string strFolder in new[] { "uploads", "smallimage", "bigimage", "rotatedimage" })
                {
                    // After ClearAll the four folders still exist but are empty; deleting them
                    // sets up the next call.
                    Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(Site.Root, strFolder)));
                    Directory.Delete(Path.Combine(Site.Root, strFolder));
                }
                // GetStringAsync throws on an error status, so this checks that ClearAll also
                // succeeds when the folders are gone.
                await _site.Http.GetStringAsync("calls.aspx?clear=1");
            }
            finally
            {
                // Removes the temporary page even when an assertion fails.
                File.Delete(strPage);
            }
        }
    }
}
