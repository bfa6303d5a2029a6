/*
 * Page code that shows the thumbnail list in its document viewer control.
 */
using System;

namespace WebApplication1
{
    public partial class _default : System.Web.UI.Page
    {
        protected WebDocViewerControl.WebDocumentViewer WebDocumentViewer1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Set on every load, postbacks included, because no IsPostBack check guards it.
            this.WebDocumentViewer1.EnableDisplayThumbnailList = true;
        }
    }
}
