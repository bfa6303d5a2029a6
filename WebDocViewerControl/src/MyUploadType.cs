/*
 * Holds a file name, an end page number and a guid as plain settable properties.
 */
using System.Runtime.Serialization.Json;
using System.Web;
using WebDocImageConverterWrapper;

namespace WebDocViewerControl
{
    public class MyUploadType
    {
        public string strFileName { get; set; }
        public int iPDFEndPage { get; set; }
        public string strGuid { get; set; }
    }
}
