/*
 * Reads a JSON request body into MyExportType, writes a plain-text success message, then hands the
 * input file, output name, scale, page range and guid to WebDocumentViewer.ExportFileImage, which
 * saves the pages as one image.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Web;
using System.IO;
using WebDocImageConverterWrapper;

namespace WebDocViewerControl
{
    //Httphandle to Export Page and save as a single Image
    public class WebDocViewerHttpHandlerExportImage : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public Boolean IsReusable
        {
            get { return true; }
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "application/json";

            DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(MyExportType));
            var obj = ser.ReadObject(context.Request.InputStream) as MyExportType;
            context.Response.ContentType = "text/plain";

            //Write Response
            context.Response.Write("File Uploaded Successfully! ");

            WebDocumentViewer.ExportFileImage(obj.strInputFile, obj.strOutputFileName, obj.iPDFScale,obj.iPDFStartPage,obj.iPDFEndPage,obj.strGuid);
        }
    }

    /// <summary>
    /// JSON keys must match these property names, since the serializer binds public properties by
    /// name.
    /// </summary>
    public class MyExportType
    {
        public string strInputFile { get; set; }
        public string strOutputFileName { get; set; }
        public double iPDFScale { get; set; }
        public int iPDFStartPage { get; set; }
        public int iPDFEndPage { get; set; }
        public string strGuid { get; set; }
    }
}
