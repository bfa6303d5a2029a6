/*
 * Reads a JSON body into MyType and responds with the page count string that
 * WebDocumentViewer.GetImageNum returns for the given guid.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Web;
using WebDocImageConverterWrapper;


namespace WebDocViewerControl
{
    //Httphandle to return no of PDF Pages
    public class WebDocViewerHttpHandlerGetDocPages : IHttpHandler
    {
        public Boolean IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(MyType));
            // Only strGuid is read here; the other MyType fields in the body are ignored.
            var obj = ser.ReadObject(context.Request.InputStream) as MyType;
            
            string iTotalPage = WebDocumentViewer.GetImageNum(obj.strGuid);
            context.Response.ContentType = "text/plain";
            //Write Response
            context.Response.Write(iTotalPage);
        }
    }
}
