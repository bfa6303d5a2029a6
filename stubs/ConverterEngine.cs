// Stand-in for the native converter engine that WebDocImageConverterWrapper.WebDocImageConverter
// wraps (the engine is not here): NativeConverterHandle owns one ConverterEngine, and NativeMethods
// draws PDF pages through mutool and writes them as one image with System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace WebDocImageConverterWrapper
{
    internal class ConverterEngine
    {
        public int iLicenseKey;
        public readonly List<string> Texts = new List<string>();
        public readonly List<string> Images = new List<string>();
    }

    internal class NativeConverterHandle : IDisposable
    {
        private GCHandle _engine = GCHandle.Alloc(new ConverterEngine());

        public IntPtr Pointer
        {
            get { return GCHandle.ToIntPtr(_engine); }
        }

        public void Dispose()
        {
            if (_engine.IsAllocated)
            {
                _engine.Free();
            }
        }
    }

    internal static class NativeMethods
    {
        private static ConverterEngine Engine(IntPtr pEngine)
        {
            return (ConverterEngine)GCHandle.FromIntPtr(pEngine).Target;
        }

        public static int GetLicenseKey(IntPtr pEngine)
        {
            return Engine(pEngine).iLicenseKey;
        }

        public static void SetLicenseKey(IntPtr pEngine, int iKey)
        {
            Engine(pEngine).iLicenseKey = iKey;
        }

        public static void ClearAllText(IntPtr pEngine)
        {
            Engine(pEngine).Texts.Clear();
        }

        public static void ClearAllImage(IntPtr pEngine)
        {
            Engine(pEngine).Images.Clear();
        }

        // The number of pages of a PDF; 0 when it cannot be read.
        public static int GetTotalPages(string strInputFile, string strPassword)
        {
            return Regex.Matches(MuTool.Run("pages", "-p", strPassword ?? "", strInputFile), "<page ").Count;
        }

        // Draws pages iStartPage..iEndPage of a PDF fitted into iWidth x iHeight, or at dScale
        // (1 = 72 dpi) when neither is set, and writes them one under another as one image, in the
        // format that the output file's extension names (JPEG when none does). False when the PDF
        // cannot be opened or a page is outside it.
        public static bool ConvertToImage(string strInputFile, string strOutputFile, int iWidth, int iHeight,
                                          int iStartPage, int iEndPage, double dScale, string strPassword)
        {
            string strTempDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(strTempDir);
            try
            {
                List<string> args = new List<string> { "draw", "-q", "-p", strPassword ?? "", "-o", Path.Combine(strTempDir, "%d.png") };
                if (iWidth > 0 || iHeight > 0)
                {
                    args.AddRange(new[] { "-w", iWidth.ToString(), "-h", iHeight.ToString() });
                }
                else
                {
                    args.AddRange(new[] { "-r", (72 * dScale).ToString(CultureInfo.InvariantCulture) });
                }
                args.Add(strInputFile);
                args.Add(iStartPage + "-" + iEndPage);
                MuTool.Run(args.ToArray());

                string[] files = Enumerable.Range(iStartPage, iEndPage - iStartPage + 1)
                    .Select(i => Path.Combine(strTempDir, i + ".png")).ToArray();
                if (!files.All(File.Exists))
                {
                    return false;
                }
                Bitmap[] pages = files.Select(f => new Bitmap(f)).ToArray();
                using (Bitmap image = new Bitmap(pages.Max(p => p.Width), pages.Sum(p => p.Height)))
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.Clear(Color.White);
                    int y = 0;
                    foreach (Bitmap page in pages)
                    {
                        g.DrawImage(page, 0, y, page.Width, page.Height);
                        y += page.Height;
                        page.Dispose();
                    }
                    string strExtension = "*" + Path.GetExtension(strOutputFile).ToUpperInvariant();
                    ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();
                    image.Save(strOutputFile, codecs.FirstOrDefault(e => e.FilenameExtension.Split(';').Contains(strExtension))
                                              ?? codecs.First(e => e.FormatID == ImageFormat.Jpeg.Guid), null);
                }
                return true;
            }
            finally
            {
                Directory.Delete(strTempDir, true);
            }
        }
    }
}
