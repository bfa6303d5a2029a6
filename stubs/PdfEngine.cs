// Stand-in for the native PDF engine that PDFConverterWrapper.PDFConverter wraps (the engine is
// not here): c owns one PdfEngine in unmanaged memory, Module1 reads and writes its settings.
using System;
using System.Runtime.InteropServices;

public struct PdfEngine
{
    public int iLicenseKey;
    public bool bEnableZipCompression;
}

public unsafe class c : IDisposable
{
    private PdfEngine* _engine;

    public c()
    {
        _engine = (PdfEngine*)Marshal.AllocHGlobal(sizeof(PdfEngine));
        *_engine = new PdfEngine();
    }

    public PdfEngine* op_MemberSelection()
    {
        return _engine;
    }

    public void Dispose()
    {
        Marshal.FreeHGlobal((IntPtr)_engine);
        _engine = null;
    }
}

internal static unsafe class Module1
{
    public static int es(PdfEngine* engine)
    {
        return engine->iLicenseKey;
    }

    public static void er(PdfEngine* engine, int iKey)
    {
        engine->iLicenseKey = iKey;
    }

    public static bool eq(PdfEngine* engine)
    {
        return engine->bEnableZipCompression;
    }

    public static void ep(PdfEngine* engine, bool bEnable)
    {
        engine->bEnableZipCompression = bEnable;
    }
}
