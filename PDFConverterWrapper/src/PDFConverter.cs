/*
 * Wraps one c object, _pdf, in a disposable class: the license key and zip-compression settings
 * are read and written through Module1 calls on the pointer that _pdf.op_MemberSelection()
 * returns, and Dispose(true) disposes _pdf.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace PDFConverterWrapper
{
    public class PDFConverter : IDisposable
    {
        /// <summary>
        /// Created with the converter and never replaced, so every property works through this same
        /// object until Dispose releases it.
        /// </summary>
        public readonly c _pdf = new c();

        public unsafe int LicenseKey
        {
            get { return Module1.es(_pdf.op_MemberSelection()); }
            set { Module1.er(_pdf.op_MemberSelection(), value); }
        }

        public unsafe bool PDFEnableZipCompression
        {
            // U1 marshals the bool as one byte, matching the setter's parameter attribute.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return Module1.eq(_pdf.op_MemberSelection()); }
            [param: MarshalAs(UnmanagedType.U1)]
            set { Module1.ep(_pdf.op_MemberSelection(), value); }
        }

        public void Noop()
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The native engine is released only when disposing is true, which Dispose() always passes.
            if (disposing) {
                _pdf.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
