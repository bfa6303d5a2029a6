/*
 * Runs the web application for the site tests and gives them an HttpClient bound to its port. Post
 * and Upload both send through that client unless Upload is given another one, and Dispose ends
 * the script's process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Tests
{
    // Starts WebApplication1/run.sh on a free 127.0.0.1 port until / answers, and stops it by its
    // process id.
    public class Site : IDisposable
    {
        public static readonly string Root =
            Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../WebApplication1"));
        public readonly HttpClient Http = new HttpClient();
        private readonly Process _run;

        public Site()
        {
            // Port 0 lets the OS pick a free port, and the listener is stopped before run.sh
            // starts so the site can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int iPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _run = Process.Start(new ProcessStartInfo("bash", Path.Combine(Root, "run.sh") + " " + iPort) { UseShellExecute = false });
            Http.BaseAddress = new Uri("http://127.0.0.1:" + iPort + "/");
            // Polls up to 300 times, one second apart, so startup may take about five minutes
            // before the timeout.
            for (int i = 0; i < 300; i++)
            {
                try
                {
                    // Result wraps a refused connection in AggregateException, which is swallowed
                    // while the site is still starting; a non-success status also just retries.
                    if (Http.GetAsync("").Result.IsSuccessStatusCode)
                    {
                        return;
                    }
                }
                catch (AggregateException)
                {
                }
                Thread.Sleep(1000);
            }
            // Kills the started process before throwing.
            Dispose();
            throw new TimeoutException("run.sh did not serve /");
        }

        public async Task<string> Post(string strPath, HttpContent content)
        {
            // Returns the body whatever the status code is.
            return await (await Http.PostAsync(strPath, content)).Content.ReadAsStringAsync();
        }

        // Uploads a test PDF (doc.pdf unless named) under a new guid as the viewer page does, with
        // this site's client unless another user's is given, and returns the guid.
        public async Task<string> Upload(string strFileName, string strPdf = null, HttpClient user = null)
        {
            string strGuid = Guid.NewGuid().ToString();
            MultipartFormDataContent form = new MultipartFormDataContent();
            form.Add(new StringContent(strGuid), "extraParam");
            form.Add(new ByteArrayContent(File.ReadAllBytes(strPdf ?? TestPdf.Doc)), "file", strFileName);
            HttpResponseMessage response = await (user ?? Http).PostAsync("WebDocViewerHttpHandlerUpload.axd", form);
            // Any body other than this exact text counts as a failed upload.
            if (await response.Content.ReadAsStringAsync() != "File Uploaded Successfully!")
            {
                throw new InvalidOperationException("upload failed");
            }
            return strGuid;
        }

        public void Dispose()
        {
            // kill sends its default signal to the process by id, and the second wait blocks until
            // it has exited.
            Process.Start("kill", _run.Id.ToString()).WaitForExit();
            _run.WaitForExit();
        }
    }
}
