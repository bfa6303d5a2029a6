/*
 * An ASP.NET server control that renders an iframe pointing at an embedded viewer page, passing
 * its button switches and panel styles as query parameters, along with static file helpers.
 * ConvertImageFile takes an uploaded file in uploads/<guid>/, renames it to a lowercase extension
 * and writes per-page thumbnail, full-size and rotated JPEGs into matching smallimage, bigimage
 * and rotatedimage folders. GetImageNum counts those thumbnails, and ExportFileImage writes a page
 * range to output/<guid>/. Each helper first uses IsInsideFolder to check that every mapped path
 * stays under its base folder, and the helpers share the current GUID through session state.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization.Json;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using WebDocImageConverterWrapper;

[assembly: WebResource("WebDocViewerControl.MyResources.demo.htm", "text/html")]

namespace WebDocViewerControl
{
    /// <summary>
    /// Toolbox markup template: {0} is replaced by the tag prefix when the control is dropped on a
    /// page.
    /// </summary>
    [ToolboxData("<{0}:WebDocumentViewer runat=server></{0}:WebDocumentViewer>")]
    [DefaultProperty("Text")]
    public class WebDocumentViewer : WebControl
    {
        [Category("Appearance")]
        [DefaultValue("")]
        [Localizable(true)]
        [Bindable(true)]
        static string c_filename = "";

        [Category("The border width of Right Panel")]
        [Description("The border width of Right Panel")]
        public string RightPanelBorderWidth { get; set; }

        [Description("The Background Color of Right Panel")]
        [Category("The Background Color of Right Panel")]
        public string RightPanelBgColor { get; set; }

        [Category("Thumbnail Selected Color")]
        [Description("Thumbnail Selected Color")]
        public string ThumbnailSelectedColor { get; set; }

        [Category("Thumbnail Size")]
        [Description("set Thumbnail Size in Left Panel")]
        public string ThumbnailSize { get; set; }
        
        [Category("The Width of Left Panel")]
        [Description("The Width of Left Panel")]
        public string LeftPanelWidth { get; set; }

        [Description("Enable/Disable Open File button")]
        [Category("Enable/Disable Open File button")]
        public bool EnableOpenFileButton { get; set; }
        
        [Description("Enable/Disable Zoom buttons")]
        [Category("Enable/Disable Zoom buttons")]
        public bool EnableZoomButton { get; set; }

        [Description("Enable/Disable Save button")]
        [Category("Enable/Disable Save button")]
        public bool EnableSaveButton { get; set; }

        [Category("Enable/Disable Print button")]
        [Description("Enable/Disable Print button")]
        public bool EnablePrintButton { get; set; }

        [Description("Enable/Disable Rotate buttons")]
        [Category("Enable/Disable Rotate buttons")]
        public bool EnableRotateButton { get; set; }

        [Description("Enable/Disable Full Screen button")]
        [Category("Enable/Disable Full Screen button")]
        public bool EnableFullScreenButton { get; set; }

        [Description("Enable/Disable Thumbnail List")]
        [Category("Enable/Disable Thumbnail List")]
        public bool EnableDisplayThumbnailList { get; set; }

        [Category("Enable/Disable Original Size button")]
        [Description("Enable/Disable Original Size button")]
        public bool EnableShoworiginalSize { get; set; }

        [Category("Enable/Disable Fit Image button")]
        [Description("Enable/Disable Fit Image button")]
        public bool EnableFitImageButton { get; set; }

        [Category("Enable/Disable Pan button")]
        [Description("Enable/Disable Pan button")]
        public bool EnablePanButton { get; set; }

        [Description("Enable/Disable Marquee button")]
        [Category("Enable/Disable Marquee button")]
        public bool EnableMarqueeButton { get; set; }

        [Description("License Key")]
        [Category("License Key")]
        public string LicenseKey { get; set; }

        /// <summary>
        /// Every button starts enabled and each style value gets a default. RenderContents copies
        /// these strings into the viewer's query string as they are, so they must be in a form the
        /// viewer page accepts, such as the CSS lengths and colors set here.
        /// </summary>
        public WebDocumentViewer()
        {
            EnableOpenFileButton = true;
            EnableZoomButton = true;
            EnableSaveButton = true;
            EnablePrintButton = true;
            EnableRotateButton = true;
            EnableFullScreenButton = true;
            EnableDisplayThumbnailList = true;
            EnableShoworiginalSize = true;
            EnableFitImageButton = true;
            EnablePanButton = true;
            EnableMarqueeButton = true;

            ThumbnailSize = "205px";
            LeftPanelWidth = "300px";
            ThumbnailSelectedColor = "#ff0000";
            RightPanelBgColor = "#666666";
            RightPanelBorderWidth = "2px";
        }

        #region WebDocumentViewer functions

        /// <summary>
        /// Returns the number of files in smallimage/&lt;guid&gt;/ as a string, which after
        /// ConvertImageFile is one thumbnail per page; returns "0" when either per-GUID folder
        /// would resolve outside its base folder.
        /// </summary>
        public static string GetImageNum(string strGuid)
        {
            string strSmallImg = HttpContext.Current.Server.MapPath("~/smallimage/" + strGuid + "/");
            string strBigImg = HttpContext.Current.Server.MapPath("~/bigimage/" + strGuid + "/");

            if (!IsInsideFolder(strSmallImg, HttpContext.Current.Server.MapPath("~/smallimage/")) ||
                !IsInsideFolder(strBigImg, HttpContext.Current.Server.MapPath("~/bigimage/")))
            {
                return "0";
            }

            DirectoryInfo imgDir = new DirectoryInfo(strSmallImg);

            // Both folders are created before counting (CreateDirectory does nothing when they
            // exist), so a new GUID yields "0" rather than an exception from GetFiles.
            Directory.CreateDirectory(strSmallImg);
            Directory.CreateDirectory(strBigImg);

            //get the total file(s) number
            int iFileCount = 0;
            foreach (FileInfo file in imgDir.GetFiles())
            {
                iFileCount++;
            }
            return iFileCount.ToString();
        }

        /// <summary>
        /// Empties uploads, smallimage, bigimage and rotatedimage for every GUID at once: each
        /// folder is created if missing, then its files and, recursively, its subfolders are
        /// deleted, leaving the empty base folders in place. The output folder that ExportFileImage
        /// writes is not touched here.
        /// </summary>
        public void ClearAll()
        {
            string physicalDirPath = HttpContext.Current.Server.MapPath("~/uploads/");

            string strSmallImgDir = HttpContext.Current.Server.MapPath("~/smallimage/");
            string strBigImgDir = HttpContext.Current.Server.MapPath("~/bigimage/");
            string strRotImgDir = HttpContext.Current.Server.MapPath("~/rotatedimage/");

            DirectoryInfo imgDir = Directory.CreateDirectory(physicalDirPath);

            //delete Uploaded File(s)
            foreach (FileInfo file in imgDir.GetFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo subDirectory in imgDir.GetDirectories())
            {
                subDirectory.Delete(true);
            }

            //delete small image file(s)
            imgDir = Directory.CreateDirectory(strSmallImgDir);
            foreach (FileInfo file in imgDir.GetFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo subDirectory in imgDir.GetDirectories())
            {
                subDirectory.Delete(true);
            }

            //delete big image files
            imgDir = Directory.CreateDirectory(strBigImgDir);
            foreach (FileInfo file in imgDir.GetFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo subDirectory in imgDir.GetDirectories())
            {
                subDirectory.Delete(true);
            }

            //delete rotated image files
            imgDir = Directory.CreateDirectory(strRotImgDir);
            foreach (FileInfo file in imgDir.GetFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo subDirectory in imgDir.GetDirectories())
            {
                subDirectory.Delete(true);
            }

        }

        /// <summary>
        /// Returns the GUID that SetCurrentGuid last stored in this session, or "" when none is
        /// stored or the stored value is not a string.
        /// </summary>
        public string GetCurrentGUID()
        {
            return HttpContext.Current.Session["CurrentGuid"] as string ?? "";
        }

        /// <summary>
        /// Converts an already uploaded file for the viewer, returning false for empty arguments or
        /// for paths that resolve outside uploads/ before any disk work. The existence check uses
        /// the name with its extension lowercased ("Scan.PDF" becomes "Scan.pdf"), which is the
        /// name ConvertImageFile renames to. Scale 1.3 and pages 0 are passed, and success means
        /// the returned text is exactly "Convert Completed".
        /// </summary>
        public Boolean LoadImage(string strGuid, string strFileName)
        {
            if (strGuid == "") return false;
            if (strFileName == "") return false;
            
            string strInFilePath = HttpContext.Current.Server.MapPath("~/uploads/" + strGuid + "/" + strFileName);

            //get the right extension name
            var strOutFileName = Path.ChangeExtension(strFileName, Path.GetExtension(strFileName).ToLower());
            var strOutputFile = HttpContext.Current.Server.MapPath("~/uploads/" + strGuid + "/" + strOutFileName);

            string strUploadsDir = HttpContext.Current.Server.MapPath("~/uploads/");
            if (!IsInsideFolder(strInFilePath, strUploadsDir) || !IsInsideFolder(strOutputFile, strUploadsDir))
            {
                return false;
            }

            //Check if File exist
            if (!File.Exists(strOutputFile))
            {
                return false;
            }

            return ConvertImageFile(strFileName,
                                    "JPEG",
                                    0,
                                    0,
                                    1.3,
                                    0,
                                    0,
                                    strGuid) == "Convert Completed";
        }

        /// <summary>
        /// Stored in session state, so each user session keeps its own current GUID;
        /// HttpContext.Current.Session is read directly, so a request must have a session.
        /// </summary>
        public static void SetCurrentGuid(string strGUID)
        {
            HttpContext.Current.Session["CurrentGuid"] = strGUID;
        }

        public static string ConvertImageFile(string strInputFile, string strOutputType,
                                              int iResizeWidth, int iResizeHeight, 
                                              double iPDFScale, int iPDFStartPage, int iPDFEndPage, string strGuid)
        {
            WebDocImageConverter WebDocConverterWrapper = new WebDocImageConverter();
            c_filename = strInputFile;
            // The GUID is recorded first, so GetCurrentGUID reports it even when the conversion
            // then fails.
            SetCurrentGuid(strGuid);

            string strInputImg = HttpContext.Current.Server.MapPath("~/uploads/" + strGuid + "/" + strInputFile);
            var strOutFileName = Path.ChangeExtension(strInputFile, Path.GetExtension(strInputFile).ToLower());
            string strOutputImg = HttpContext.Current.Server.MapPath("~/uploads/" + strGuid + "/" + strOutFileName);

            string strSmallImg = HttpContext.Current.Server.MapPath("~/smallimage/" + strGuid + "/");
            string strBigImg = HttpContext.Current.Server.MapPath("~/bigimage/" + strGuid + "/");
            string strRotateImg = HttpContext.Current.Server.MapPath("~/rotatedimage/" + strGuid + "/");

            string strUploadsDir = HttpContext.Current.Server.MapPath("~/uploads/");
            if (!IsInsideFolder(strInputImg, strUploadsDir) ||
                !IsInsideFolder(strOutputImg, strUploadsDir) ||
                !IsInsideFolder(strSmallImg, HttpContext.Current.Server.MapPath("~/smallimage/")) ||
                !IsInsideFolder(strBigImg, HttpContext.Current.Server.MapPath("~/bigimage/")) ||
                !IsInsideFolder(strRotateImg, HttpContext.Current.Server.MapPath("~/rotatedimage/")))
            {
                return "Convert Image Failed";
            }
            
            // The folders are created before clearing, because GetFiles throws on a missing
            // folder.
            Directory.CreateDirectory(strSmallImg);
            Directory.CreateDirectory(strBigImg);
            Directory.CreateDirectory(strRotateImg);

            //Clear Files in small/big/rotate images folder
            //small images
            var directory = new DirectoryInfo(strSmallImg);
            // Files left from an earlier conversion under this GUID are deleted so old pages
            // cannot mix with new ones; subfolders are left in place.
            foreach (System.IO.FileInfo file in directory.GetFiles()) file.Delete();

            //big images
            directory = new DirectoryInfo(strBigImg);
            foreach (System.IO.FileInfo file in directory.GetFiles()) file.Delete();

            //rotated images
            directory = new DirectoryInfo(strRotateImg);
            foreach (System.IO.FileInfo file in directory.GetFiles()) file.Delete();

            //Rename input file to new extension value
            File.Move(strInputImg, strOutputImg);
            // From here on, page counting and drawing read the renamed path. File.Move throws if
            // the uploaded file is missing, so that happens before any page is drawn.
            strInputImg = strOutputImg;

            //Get PDF total Pages
            int iPagesTotal = WebDocConverterWrapper.GetTotalPages(strInputImg);

            // This starts false when the page count is 0 or below, so an unreadable or empty file
            // reports failure even though the loop never runs; after that, each page can only
            // clear it.
            bool retbool = iPagesTotal > 0;
            for (int i = 1; i <= iPagesTotal; i++)
            {
                //Convert PDF to Images and resize for thumbnail 
                string strThumbNailOutputImg = strSmallImg + "thumbnail" + i.ToString() + ".jpg";
                string strOutputImgBig = strBigImg + i.ToString() + ".jpg";

                WebDocConverterWrapper.PDFStartPage = i;
                WebDocConverterWrapper.PDFEndPage = i;
                WebDocConverterWrapper.PDFScale = iPDFScale;

                // The thumbnail is drawn with width 390 and height 518. Its failure is recorded,
                // but the full-size page is still drawn. For page 3 the outputs are
                // smallimage/<guid>/thumbnail3.jpg, bigimage/<guid>/3.jpg and
                // rotatedimage/<guid>/3.jpg.
                retbool &= WebDocConverterWrapper.ConvertToImage(strInputImg, strThumbNailOutputImg, 390, 518, i);
                // Without the full-size image there is nothing to rotate, so the page is marked
                // failed and rotation is skipped.
                if (!WebDocConverterWrapper.ConvertToImage(strInputImg, strOutputImgBig, i))
                {
                    retbool = false;
                    continue;
                }

                //rotate image
                System.Drawing.Image im = System.Drawing.Image.FromFile(strOutputImgBig);
                // Rotate90FlipNone turns the image 90 degrees clockwise, so the rotated copy has
                // its width and height swapped.
                im.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
                // Save with only a path writes in the image's raw format, which here is the format
                // of the file just loaded.
                im.Save(strRotateImg + i.ToString() + ".jpg");
                im.Dispose();
            }
            if (retbool)
            {
                return "Convert Completed";
            }
            else
            {
                return "Convert Image Failed";
            }
        }

        public static string ExportFileImage(string strInputFile, string strOutputFileName, double iPDFScale, int iPDFStartPage, int iPDFEndPage,string strGuid)
        {
            WebDocImageConverter WebDocConverterWrapper = new WebDocImageConverter();
            SetCurrentGuid(strGuid);

            string strInputImg = HttpContext.Current.Server.MapPath("~/uploads/" + strGuid + "/" + strInputFile);
            string strOutputFolder = HttpContext.Current.Server.MapPath("~/output/" + strGuid + "/");
            string strPDFOutputImg = strOutputFolder + strOutputFileName;

            string strOutputBase = HttpContext.Current.Server.MapPath("~/output/");
            if (!IsInsideFolder(strInputImg, HttpContext.Current.Server.MapPath("~/uploads/")) ||
                !IsInsideFolder(strOutputFolder, strOutputBase) ||
                !IsInsideFolder(strPDFOutputImg, strOutputBase))
            {
                return "Convert Image Failed";
            }

            Directory.CreateDirectory(strOutputFolder);

            WebDocConverterWrapper.PDFStartPage = iPDFStartPage;
            WebDocConverterWrapper.PDFEndPage = iPDFEndPage;
            WebDocConverterWrapper.PDFScale = iPDFScale;
            bool retbool = WebDocConverterWrapper.ConvertToImage(strInputImg, strPDFOutputImg, 1);


            if (retbool)
            {
                return "Convert Completed";
            }
            else
            {
                return "Convert Image Failed";
            }
        }

        private static bool IsInsideFolder(string path, string baseDir)
        {
            char[] seps = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string fullBase = Path.GetFullPath(baseDir).TrimEnd(seps) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path).TrimEnd(seps) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        /// <summary>
        /// Writes an iframe whose src is the embedded demo.htm resource URL followed by one query
        /// parameter per setting: each Enable flag as 1 or 0, then the five style strings as they
        /// are. With the defaults, the query begins OpenBtn=1&amp;ZoomBtn=1 and ends
        /// RPanelBordWidth=2px. The iframe gets ClientID as its id only when ID is set, and its
        /// width and height come from the control's Width and Height.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter output)
        {
            // demo default console page 
            string strViewerPageUrl = this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "WebDocViewerControl.MyResources.demo.htm");

            // add parameter to demo page
            int iEnabled = EnableOpenFileButton ? 1 : 0;
            string strOpenBtn = "OpenBtn=" + iEnabled.ToString();

            iEnabled = EnableZoomButton ? 1 : 0;
            string strZoomBtn = "ZoomBtn=" + iEnabled.ToString();

            iEnabled = EnableSaveButton ? 1 : 0;
            string strSaveBtn = "SaveBtn=" + iEnabled.ToString();

            iEnabled = EnablePrintButton ? 1 : 0;
            string strPrintBtn = "PrintBtn=" + iEnabled.ToString();

            iEnabled = EnableRotateButton ? 1 : 0;
            string strRotateBtn = "RotateBtn=" + iEnabled.ToString();

            iEnabled = EnableFullScreenButton ? 1 : 0;
            string strFullSrnBtn = "FullSrnBtn=" + iEnabled.ToString();

            iEnabled = EnableDisplayThumbnailList ? 1 : 0;
            string strDispThumbnailBtn = "DispThumbBtn=" + iEnabled.ToString();

            iEnabled = EnableShoworiginalSize ? 1 : 0;
            string strOrigBtn = "OrigBtn=" + iEnabled.ToString();

            iEnabled = EnableFitImageButton ? 1 : 0;
            string strFitBtn = "FitBtn=" + iEnabled.ToString();

            iEnabled = EnablePanButton ? 1 : 0;
            string strPanBtn = "PanBtn=" + iEnabled.ToString();

            iEnabled = EnableMarqueeButton ? 1 : 0;
            string strMarqueBtn = "MarqueBtn=" + iEnabled.ToString();

            string strThumbSize = "ThumbSize=" + ThumbnailSize;
            string strLPanelWidth = "LeftPanelWidth=" + LeftPanelWidth;
            string strThumbSelColor = "ThumbSelColor=" + ThumbnailSelectedColor;
            string strRPanelBgColor = "RPanelBgColor=" + RightPanelBgColor;
            string strRPanelBordWidth = "RPanelBordWidth=" + RightPanelBorderWidth;
            
            System.Text.StringBuilder strHTML = new System.Text.StringBuilder();
            strHTML.Append("<iframe ");
            if (!string.IsNullOrEmpty(ID))
            {
                strHTML.Append("id=" + ClientID + " ");
            }
            strHTML.Append("src=" + strViewerPageUrl + "?" + strOpenBtn + "&" + strZoomBtn + "&" + strSaveBtn + "&" + strPrintBtn + "&" + strRotateBtn + "&" + strFullSrnBtn + "&" + strDispThumbnailBtn + "&" + strOrigBtn + "&" + strFitBtn + "&" + strPanBtn + "&" + strMarqueBtn + "&" + strThumbSize + "&" + strLPanelWidth + "&" + strThumbSelColor + "&" + strRPanelBgColor + "&" + strRPanelBordWidth + " ");
            strHTML.Append("width=" + Width.ToString() + " ");
            strHTML.Append("height=" + Height.ToString() + ">");
            strHTML.Append("</iframe>");

            output.Write(strHTML);
        }
    }
}
