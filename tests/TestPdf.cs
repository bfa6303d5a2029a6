/*
 * Builds the test files with the mutool command once per test process, on first use of the class.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    // A two-page PDF (200 x 300 and 400 x 100 points) and an encrypted copy (user password "user"),
    // made once by mutool beside the test assembly.
    internal static class TestPdf
    {
        /// <summary>
        /// Folder must stay first, because static initializers run in text order and Doc and
        /// Encrypted are built from it.
        /// </summary>
        public static readonly string Folder = Create();
        public static readonly string Doc = Path.Combine(Folder, "doc.pdf");
        public static readonly string Encrypted = Path.Combine(Folder, "enc.pdf");

        private static string Create()
        {
            string strFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pdf");
            Directory.CreateDirectory(strFolder);
            // Each text file is a page content stream whose first line sets the page size; page 1
            // also draws a filled rectangle.
            File.WriteAllText(Path.Combine(strFolder, "1.txt"), "%%MediaBox 0 0 200 300\n0 0 1 rg 10 10 100 50 re f\n");
            File.WriteAllText(Path.Combine(strFolder, "2.txt"), "%%MediaBox 0 0 400 100\n");
            foreach (string strArgs in new[] { "create -o doc.pdf 1.txt 2.txt", "clean -E aes-128 -U user -O owner doc.pdf enc.pdf" })
            {
                // Waiting for each run ensures doc.pdf exists before the encrypting step reads it.
                Process.Start(new ProcessStartInfo("mutool", strArgs) { WorkingDirectory = strFolder, UseShellExecute = false }).WaitForExit();
            }
            return strFolder;
        }
    }
}
