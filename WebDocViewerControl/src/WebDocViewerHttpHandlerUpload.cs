/*
 * Saves uploaded files into a folder under ~/uploads named by the extraParam value, then records
 * that value via WebDocumentViewer.SetCurrentGuid. IsInsideFolder guards both steps: a folder that
 * resolves outside uploads ends the request with status 400, and a file path that resolves outside
 * that folder is skipped.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Web;
using System.IO;
using WebDocImageConverterWrapper;

namespace WebDocViewerControl
{
    public class WebDocViewerHttpHandlerUpload : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public Boolean IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            // Params searches the query string, form, cookies and server variables; an empty value
            // resolves to the uploads folder itself, which passes the check below.
            var strGuid = HttpContext.Current.Request.Params["extraParam"];
            string uploadsDir = HttpContext.Current.Server.MapPath("~/uploads/");
            string physicalDir = HttpContext.Current.Server.MapPath("~/uploads/" + strGuid);
            if (!IsInsideFolder(physicalDir, uploadsDir))
            {
                context.Response.StatusCode = 400;
                return;
            }
            Directory.CreateDirectory(physicalDir);
            
            if (context.Request.Files.Count > 0)
            {
                HttpFileCollection files = context.Request.Files;
                for (int i = 0; i < files.Count; i++)
                {
                    HttpPostedFile file = files[i];
                    // GetFileName drops any directory part of the client-supplied name.
                    string strFileName = Path.GetFileName(file.FileName);
                    
                    string fname = context.Server.MapPath("~/uploads/" + strGuid + "//" + strFileName);
                    if (!IsInsideFolder(fname, physicalDir))
                    {
                        continue;
                    }
                    file.SaveAs(fname);
                }
            }
            context.Response.ContentType = "text/plain";
            context.Response.Write("File Uploaded Successfully!");
            WebDocumentViewer.SetCurrentGuid(strGuid);
        }

        private static bool IsInsideFolder(string path, string baseDir)
        {
            char[] seps = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string fullBase = Path.GetFullPath(baseDir).TrimEnd(seps) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path).TrimEnd(seps) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }
    }
}
