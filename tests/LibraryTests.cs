/*
 * Exercises the converter wrappers against the two test PDFs. WebDocImageConverter is checked for
 * page counts, passwords and page-range images, and DocumentWrapper and PDFConverter are called
 * directly for page metrics and a setting that must read back. Expected pixel sizes follow from
 * the page sizes in points, multiplied by PDFScale.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using LanbeNor;
using PDFConverterWrapper;
using WebDocImageConverterWrapper;
using Xunit;

namespace Tests
{
    public class WebDocImageConverterTests
    {
        private static Size SizeOf(string strFile, ImageFormat format)
        {
            // Image.FromFile keeps the file locked until it is disposed, so the using block lets a
            // later conversion overwrite the same output path.
            using (Image image = Image.FromFile(strFile))
            {
                // Compares the decoded format rather than the extension, so a PNG written under a
                // .jpg name fails here.
                Assert.Equal(format.Guid, image.RawFormat.Guid);
                return image.Size;
            }
        }

        [Fact]
        public void EncryptedPdfOpensOnlyWithPassword()
        {
            string strOut = Path.Combine(TestPdf.Folder, "encrypted.jpg");
            using (WebDocImageConverter converter = new WebDocImageConverter())
            {
                Assert.Equal(2, converter.GetTotalPages(TestPdf.Doc));
                // Without a password the encrypted copy reports 0 pages and converting it fails;
                // the same converter opens it once PDFPassword is set.
                Assert.Equal(0, converter.GetTotalPages(TestPdf.Encrypted));
                Assert.False(converter.ConvertToImage(TestPdf.Encrypted, strOut, 1));
                converter.PDFPassword = "user";
                Assert.Equal(2, converter.GetTotalPages(TestPdf.Encrypted));
                Assert.True(converter.ConvertToImage(TestPdf.Encrypted, strOut, 1));
                // Page 1 is 200 x 300 points and comes out 200 x 300 pixels at the default scale.
                Assert.Equal(new Size(200, 300), SizeOf(strOut, ImageFormat.Jpeg));
            }
        }

        [Fact]
        public void ConvertToImageWritesPageRangeAsOneImage()
        {
            string strOut = Path.Combine(TestPdf.Folder, "range.png");
            using (WebDocImageConverter converter = new WebDocImageConverter())
            {
                converter.PDFStartPage = 1;
                converter.PDFEndPage = 2;
                Assert.True(converter.ConvertToImage(TestPdf.Doc, strOut, 1));
                // Pages 1 and 2 (200 x 300 and 400 x 100) give 400 x 400, which is the wider
                // page's width and the two heights added, as if the pages were stacked vertically.
                Assert.Equal(new Size(400, 400), SizeOf(strOut, ImageFormat.Png));

                converter.PDFStartPage = 2;
                converter.PDFEndPage = 1;
                converter.PDFScale = 2;
                Assert.True(converter.ConvertToImage(TestPdf.Doc, strOut, 1));
                // With the start after the end, the expected 800 x 200 is page 2 alone, doubled by
                // PDFScale 2.
                Assert.Equal(new Size(800, 200), SizeOf(strOut, ImageFormat.Png));

                converter.PDFEndPage = 3;
                // An end page past the last of the 2 pages makes the conversion fail.
                Assert.False(converter.ConvertToImage(TestPdf.Doc, strOut, 1));
            }
        }
    }

    public class NativeWrapperTests
    {
        [Fact]
        public unsafe void DocumentWrapperReadsOpenedDocument()
        {
            using (DocumentWrapper document = new DocumentWrapper())
            {
                document.document()->Open(TestPdf.Doc);
                Assert.Equal(2, document.PageCount);
                Assert.Equal(new FileInfo(TestPdf.Doc).Length, document.FileSize);
                Assert.False(document.requiresPassword());
                // loadpage accepts only 1 to PageCount, and PageWidth and PageHeight then give
                // page 2's 400 x 100 points.
                Assert.True(document.loadpage(2));
                Assert.Equal(400, document.PageWidth);
                Assert.Equal(100, document.PageHeight);
                Assert.False(document.loadpage(3));
                document.close();
                // After close no page loads, and Open on the same wrapper then reads another file.
                Assert.False(document.loadpage(1));

                document.document()->Open(TestPdf.Encrypted);
                Assert.True(document.requiresPassword());
            }
        }

        [Fact]
        public void PDFConverterKeepsZipCompressionInEngine()
        {
            using (PDFConverter converter = new PDFConverter())
            {
                converter.PDFEnableZipCompression = true;
                Assert.True(converter.PDFEnableZipCompression);
            }
        }
    }
}
