/*
 * Reads a JSON request body into MyType, writes a plain-text success message, then passes every
 * field to WebDocumentViewer.ConvertImageFile to convert the document into images.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Web;
using System.IO;
using WebDocImageConverterWrapper;

namespace WebDocViewerControl
{
    //Httphandle to Convert Document to Image (*.PDF--> *.jpg)
    public class WebDocViewerHttpHandlerConvertImage : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// The handler keeps no instance state, so ASP.NET may reuse one instance across requests.
        /// </summary>
        public Boolean IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "application/json";

            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(MyType));
            var obj = ser.ReadObject(context.Request.InputStream) as MyType;
            // This overrides the JSON content type set above, so the response goes out as
            // text/plain.
            context.Response.ContentType = "text/plain";
            context.Response.Write("File Uploaded Successfully! ");

            WebDocumentViewer.ConvertImageFile(obj.strInputFile, obj.strOutputType, obj.iResizeWidth, obj.iResizeHeight,
                                                obj.iPDFScale,obj.iPDFStartPage,obj.iPDFEndPage,obj.strGuid);
        }
    }

    /// <summary>
    /// Without data contract attributes, DataContractJsonSerializer binds public read/write
    /// properties by name, so JSON keys must match these property names exactly.
    /// </summary>
    public class MyType
    {
        public string strInputFile { get; set; }
        public string strOutputType { get; set; }
        public int iResizeWidth { get; set; }
        public int iResizeHeight { get; set; }
        public double iPDFScale { get; set; }
        public int iPDFStartPage { get; set; }
        public int iPDFEndPage { get; set; }
        public string strGuid { get; set; }
    }
}
