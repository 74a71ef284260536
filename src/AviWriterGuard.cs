using System;

namespace IXVAVIO
{
    // Owner of the AviWriterNET of an export: a new writer disposes the previous one (as VpxEncGuard)
    public class AviWriterGuard : IDisposable
    {
        private AviWriterNET _pWriter;


        public AviWriterGuard() {
            _pWriter = null;
        }


        public AviWriterNET get() {
            return _pWriter;
        }

        /// <summary>
        /// The previous writer is disposed before the new one is taken, which finishes its index
        /// and headers; set(null) leaves the guard empty.
        /// </summary>
        public void set(AviWriterNET pWriter) {
            AviWriterNET pTmp = _pWriter;
            if (pTmp != null) {
                pTmp.Dispose();
            }
            _pWriter = pWriter;
        }


        /// <summary>
        /// Only the disposing path closes the writer; the class has no finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                this.set(null);
            }
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
