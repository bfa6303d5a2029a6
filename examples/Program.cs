/*
 * Opens the file named by the first argument, using the second as its password when given, through
 * the raw pointer that document() returns. It reads the document's counts and page sizes, closes
 * it, and then sets and reads back settings on a PDFConverter. Both objects sit in using blocks,
 * so Dispose runs even if a call throws.
 */
using System;
using LanbeNor;
using PDFConverterWrapper;

namespace Example
{
    // Prints what DocumentWrapper reads of a PDF, then sets up a PDFConverter.
    // Usage: mono examples/bin/Example.exe file.pdf [password]
    public static class Program
    {
        public static unsafe void Main(string[] args)
        {
            using (DocumentWrapper document = new DocumentWrapper())
            {
                document.document()->Open(args[0], args.Length > 1 ? args[1] : null);
                Console.WriteLine("PageCount: " + document.PageCount);
                Console.WriteLine("FileSize: " + document.FileSize);
                Console.WriteLine("requiresPassword: " + document.requiresPassword());
                // loadpage returns false once i passes the page count or no document is open,
                // which ends the loop; PageWidth and PageHeight report the page loaded last.
                for (int i = 1; document.loadpage(i); i++)
                {
                    Console.WriteLine("Page " + i + ": " + document.PageWidth + " x " + document.PageHeight);
                }
                document.close();
            }

            using (PDFConverter converter = new PDFConverter())
            {
                converter.PDFEnableZipCompression = true;
                Console.WriteLine("PDFEnableZipCompression: " + converter.PDFEnableZipCompression);
                Console.WriteLine("LicenseKey: " + converter.LicenseKey);
            }
        }
    }
}
