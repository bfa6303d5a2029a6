/*
 * Wraps a native document kept in a private holder object, exposing page size, page count, file
 * size, password and page-loading queries by passing the holder's pointer to static Module1
 * functions. Dispose releases the holder, and close makes two more Module1 calls on the same
 * pointer.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;


namespace LanbeNor
{
  
  public class DocumentWrapper : IDisposable
  {

    public string LicenseKey
    {
      set
      {
        _key = value;
      }
      get
      {
        return _key;
      }
    }

    public unsafe int PageWidth
    {
      get
      {
        return Module1.xy(_document.op_MemberSelection());
      }
    }
    public unsafe int PageHeight
    {
      get
      {
        return Module1.xz(_document.op_MemberSelection());
      }
    }
    public unsafe int PageCount
    {
      get
      {
        return Module1.ya(_document.op_MemberSelection());
      }
    }

    public unsafe int FileSize
    {
      get
      {
        return Module1.yj(_document.op_MemberSelection());
      }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool loadpage(int iPage) 
    { 
      // When xq reports false for the pointer, agp is never called and loadpage returns false.
      if (!Module1.xq(_document.op_MemberSelection()))
      {
        return false;
      }
      return Module1.agp(_document.op_MemberSelection(), iPage);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool requiresPassword() 
    { 
      return Module1.yb(_document.op_MemberSelection());
    }
    public unsafe void close() 
    { 
      // Two calls on one pointer, in this order; the holder stays alive afterwards, so Dispose is
      // still needed.
      Module1.yd(_document.op_MemberSelection());
      Module1.ye(_document.op_MemberSelection());
    }

    public unsafe MuDocument* document()
    {
      return _document.Get();
    }

    public void ReleaseManaged()
    {
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
      // Only the disposing path releases the holder.
      if (disposing)
      {
        try
        {
          ReleaseManaged();
        }
        finally
        {
          // Runs even if ReleaseManaged throws, so the holder is always released.
          _document.Dispose();
        }
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    private readonly c _document = new c();

    private string _key;
  }


}
