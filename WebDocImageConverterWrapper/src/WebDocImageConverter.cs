/*
 * Wraps one native converter handle and a set of PDF settings kept in managed fields. The license
 * key and the clear calls go through the handle's pointer, while page counting and conversion call
 * static native methods with file paths and the stored password instead of the handle. The handle
 * lives as long as this object and is released by Dispose.
 */
using System;
using System.Runtime.ExceptionServices;

namespace WebDocImageConverterWrapper
{
    public class WebDocImageConverter : IDisposable
    {
        /// <summary>
        /// Created with the object and never replaced; its Pointer is what every instance-bound
        /// native call receives.
        /// </summary>
        private readonly NativeConverterHandle _image = new NativeConverterHandle();
        /// <summary>
        /// Not cached here: each get and set goes straight to the native side through the handle.
        /// </summary>
        public unsafe int LicenseKey
        {
            get
            {
                return NativeMethods.GetLicenseKey(_image.Pointer);
            }
            set
            {
                NativeMethods.SetLicenseKey(_image.Pointer, value);
            }
        }

        /// <summary>
        /// This and the following PDF settings are stored in fields of this class. GetTotalPages and
        /// ConvertToImage pass the page range, scale and password to the native engine.
        /// </summary>
        public int PDFStartPage
        {
            get
            {
                return _iPDFStartPage;
            }

            set
            {
                _iPDFStartPage = value;
            }
        }

        public int PDFEndPage
        {
            get
            {
                return _iPDFEndPage;
            }

            set
            {
                _iPDFEndPage = value;
            }
        }

        public double PDFScale
        {
            get
            {
                return _iPDFScale;
            }

            set
            {
                _iPDFScale = value;
            }
        }

        public string PDFPassword
        {
            get
            {
                return _strPDFPassword;
            }

            set
            {
                _strPDFPassword = value;
            }
        }

        public string PDFKeywords
        {
            get
            {
                return _strPDFKeywords;
            }

            set
            {
                _strPDFKeywords = value;
            }
        }

        public string PDFSubject
        {
            get
            {
                return _strPDFSubject;
            }

            set
            {
                _strPDFSubject = value;
            }
        }

        public string PDFTitle
        {
            get
            {
                return _strPDFTitle;
            }

            set
            {
                _strPDFTitle = value;
            }
        }

        public string PDFAuthor
        {
            get
            {
                return _strPDFAuthor;
            }

            set
            {
                _strPDFAuthor = value;
            }
        }

        public string PDFProducer
        {
            get
            {
                return _strPDFProducer;
            }

            set
            {
                _strPDFProducer = value;
            }
        }

        public string PDFCreator
        {
            get
            {
                return _strPDFCreator;
            }

            set
            {
                _strPDFCreator = value;
            }
        }

        public bool PDFEnableZipCompression
        {
            get
            {
                return _bPDFEnableZipCompression;
            }

            set
            {
                _bPDFEnableZipCompression = value;
            }
        }

        public unsafe void ClearAllText()
        {
            NativeMethods.ClearAllText(_image.Pointer);
        }
        public unsafe void ClearAllImage()
        {
            NativeMethods.ClearAllImage(_image.Pointer);
        }

        /// <summary>
        /// Uses whatever PDFPassword holds at call time, null if never set.
        /// </summary>
        public int GetTotalPages(string strInputFile)
        {
            return NativeMethods.GetTotalPages(strInputFile, _strPDFPassword);
        }

        /// <summary>
        /// Writes page iPage (from 1) fitted into iWidth x iHeight, proportions kept.
        /// </summary>
        public bool ConvertToImage(string strInputFile, string strOutputFile, int iWidth, int iHeight, int iPage)
        {
            // Start and end page are both iPage and scale is 0, so the stored page range and
            // PDFScale play no part here; the width and height set the size.
            return NativeMethods.ConvertToImage(strInputFile, strOutputFile, iWidth, iHeight, iPage, iPage, 0, _strPDFPassword);
        }

        /// <summary>
        /// Writes page iPage at PDFScale (1 when 0), or pages PDFStartPage..PDFEndPage when PDFStartPage
        /// is set, as one image from top to bottom.
        /// </summary>
        public bool ConvertToImage(string strInputFile, string strOutputFile, int iPage)
        {
            // With PDFStartPage 0 both ends are iPage; with PDFStartPage 3 and PDFEndPage 5 pages
            // 3..5 are used and iPage is ignored.
            int iStartPage = _iPDFStartPage > 0 ? _iPDFStartPage : iPage;
            // Max keeps the range from running backwards, e.g. PDFStartPage 2 with PDFEndPage 0
            // gives end 2, a single page.
            int iEndPage = _iPDFStartPage > 0 ? Math.Max(_iPDFEndPage, iStartPage) : iPage;
            // Width and height are 0 here, so size follows the scale; any scale of 0 or below
            // becomes 1, while 1.5 passes through.
            return NativeMethods.ConvertToImage(strInputFile, strOutputFile, 0, 0, iStartPage, iEndPage,
                                                _iPDFScale > 0 ? _iPDFScale : 1, _strPDFPassword);
        }

        private bool _bPDFEnableZipCompression;
        /// <summary>
        /// Defaults to 0, which the scale-based ConvertToImage turns into 1.
        /// </summary>
        private double _iPDFScale;
        /// <summary>
        /// Any value above 0 switches the scale-based ConvertToImage from iPage to the stored
        /// range.
        /// </summary>
        private int _iPDFStartPage;
        private int _iPDFEndPage;
        private string _strPDFPassword;
        private string _strPDFCreator;
        private string _strPDFProducer;
        private string _strPDFAuthor;
        private string _strPDFTitle;
        private string _strPDFSubject;
        private string _strPDFKeywords;

        #region IDisposable Members

        /// <summary>
        /// Releases the native handle only when called with disposing true; with false nothing is
        /// done.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _image.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Keeps the standard dispose pattern, so a finalizer in a derived class does not run
            // again after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
