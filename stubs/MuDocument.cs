// Stand-in for the native MuPDF document that LanbeNor.DocumentWrapper wraps (the engine is not
// here): c owns one MuDocument in unmanaged memory, Open fills it through mutool, Module1 reads it.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

public struct MuDocument
{
    public IntPtr pFileName; // the open document's path; IntPtr.Zero when none is open
    public IntPtr pPassword;
    public int iPageCount;
    public int iFileSize;
    public bool bNeedsPassword;
    public int iPageWidth; // of the page loaded last
    public int iPageHeight;

    // Opens a PDF file into this MuDocument, as the native side does; strPassword may be null.
    public void Open(string strFileName, string strPassword = null)
    {
        string strPages = MuTool.Run("pages", "-p", strPassword ?? "", strFileName);
        Marshal.FreeHGlobal(pFileName);
        Marshal.FreeHGlobal(pPassword);
        pFileName = Marshal.StringToHGlobalUni(strFileName);
        pPassword = Marshal.StringToHGlobalUni(strPassword ?? "");
        iFileSize = (int)new FileInfo(strFileName).Length;
        bNeedsPassword = strPages.Contains("cannot authenticate password");
        iPageCount = Regex.Matches(strPages, "<page ").Count;
    }
}

internal unsafe class c : IDisposable
{
    private MuDocument* _document;

    public c()
    {
        _document = (MuDocument*)Marshal.AllocHGlobal(sizeof(MuDocument));
        *_document = new MuDocument();
    }

    public MuDocument* op_MemberSelection()
    {
        return _document;
    }

    public MuDocument* Get()
    {
        return _document;
    }

    public void Dispose()
    {
        Module1.ye(_document);
        Marshal.FreeHGlobal((IntPtr)_document);
        _document = null;
    }
}

internal static unsafe class Module1
{
    public static int xy(MuDocument* document)
    {
        return document->iPageWidth;
    }

    public static int xz(MuDocument* document)
    {
        return document->iPageHeight;
    }

    public static int ya(MuDocument* document)
    {
        return document->iPageCount;
    }

    public static int yj(MuDocument* document)
    {
        return document->iFileSize;
    }

    // Is a document open?
    public static bool xq(MuDocument* document)
    {
        return document->pFileName != IntPtr.Zero;
    }

    // Loads page iPage (from 1): its MediaBox gives PageWidth and PageHeight.
    public static bool agp(MuDocument* document, int iPage)
    {
        if (iPage < 1 || iPage > document->iPageCount)
        {
            return false;
        }
        string strPage = MuTool.Run("pages", "-p", Marshal.PtrToStringUni(document->pPassword),
                                    Marshal.PtrToStringUni(document->pFileName), iPage.ToString());
        Match box = Regex.Match(strPage, "<MediaBox l=\"(\\S+)\" b=\"(\\S+)\" r=\"(\\S+)\" t=\"(\\S+)\"");
        if (!box.Success)
        {
            return false;
        }
        Func<int, double> edge = i => double.Parse(box.Groups[i].Value, CultureInfo.InvariantCulture);
        document->iPageWidth = (int)(edge(3) - edge(1));
        document->iPageHeight = (int)(edge(4) - edge(2));
        return true;
    }

    public static bool yb(MuDocument* document)
    {
        return document->bNeedsPassword;
    }

    // Drops the loaded page.
    public static void yd(MuDocument* document)
    {
        document->iPageWidth = 0;
        document->iPageHeight = 0;
    }

    // Drops the document.
    public static void ye(MuDocument* document)
    {
        Marshal.FreeHGlobal(document->pFileName);
        Marshal.FreeHGlobal(document->pPassword);
        *document = new MuDocument();
    }
}
