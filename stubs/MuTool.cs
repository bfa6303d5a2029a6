// Stand-in helper of the native MuPDF engines, which are not here: runs Debian's mutool
// (package mupdf-tools) and gives back what it prints. Compiled into LanbeNor and
// WebDocImageConverterWrapper.
using System.Diagnostics;
using System.Linq;

internal static class MuTool
{
    // Runs "mutool args..." and returns its standard output followed by its error output.
    public static string Run(params string[] args)
    {
        ProcessStartInfo info = new ProcessStartInfo("mutool",
            string.Join(" ", args.Select(a => "\"" + a.Replace("\"", "\\\"") + "\"")));
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        using (Process p = Process.Start(info))
        {
            var error = p.StandardError.ReadToEndAsync();
            string strOutput = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return strOutput + error.Result;
        }
    }
}
