using NetOffice.OutlookApi;
using System;
using System.Diagnostics.Tracing;
using System.Runtime.InteropServices;
using System.Threading;

namespace ZenviNix.DocMax.OutlookAddIn.Wrappers
{
    /// <summary>
    /// Wraps a namespace and adds a retry loop around OpenSharedItem for files locked by another
    /// process.
    /// </summary>
    public class NameSpaceWrapper : IDisposable
    {
        #region Members

        /// <summary>
        /// Up to 12 retries 200 ms apart. That means at most 13 attempts and 2400 ms of sleeping
        /// before the last error is thrown.
        /// </summary>
        private const int FileAccessRetryDelayMillisecs = 200;
        private const int FileAccessRetryCount = 12;

        // COM error code that indicates that the file is in use by another process
        private const uint STG_E_SHAREVIOLATION = 0x80030020;

        private NameSpace _NameSpace;

        private bool _Disposed;

        #endregion Members

        #region Constructors

        public NameSpaceWrapper(NameSpace nameSpace)
        {
            this._NameSpace = nameSpace;
        }

        #endregion Constructors

        #region Properties

        public NameSpace NameSpace
        {
            get
            {
                return this._NameSpace;
            }
        }
        #endregion Properties

        #region Public Methods

        // Opens the shared item, retrying for a short while when the file is locked by another process.
        public object OpenSharedItem(string path)
        {
            int fileRetriesLeft = FileAccessRetryCount;
            while (true)
            {
                // exit loop on success or failure
                try
                {
                    // Returns the raw item, which the caller owns and must release or wrap.
                    return this.NameSpace.OpenSharedItem(path);
                }
                catch (Exception ex)
                {
                    // Retries only lock errors, blocking the calling thread during each wait. Once
                    // fileRetriesLeft reaches zero, the next failure is rethrown with its original
                    // stack trace.
                    if (fileRetriesLeft > 0 && ShouldRetryFileSystemError(ex))
                    {
                        // wait for a short period of time and then retry the open
                        Thread.Sleep(FileAccessRetryDelayMillisecs);
                        --fileRetriesLeft;
                    }
                    else
                    {
                        // something bad happened so let the exception go up the call stack
                        throw;
                    }
                }
            }
        }

        #endregion Public Methods

        /// <summary>
        /// Treats access denial, a message containing the file-in-use wording, or a COM share
        /// violation as a lock.
        /// </summary>
        private static bool ShouldRetryFileSystemError(Exception ex)
        {
            bool fileInUse = (ex is UnauthorizedAccessException || ex.Message.Contains("The process cannot access the file"));
            if (!fileInUse)
            {
                // if this is a COM exception, check the error code to see if its STG_E_SHAREVIOLATION
                COMException win32Exception = ex as COMException;
                if (win32Exception != null)
                {
                    // ErrorCode is a signed HRESULT, so the unsigned constant is reinterpreted
                    // with unchecked to compare the same bits.
                    fileInUse = (win32Exception.ErrorCode == unchecked((int)STG_E_SHAREVIOLATION));
                }
            }
            return fileInUse;
        }

        #region IDisposable

        public void Dispose()
        {
            // Dispose of managed resources.
            this.Dispose(true);
            // Take this object off the finalization queue 
            // and prevent finalization code from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose(bool disposing) executes in two distinct scenarios:
        ///   
        /// If disposing=true, the method was invoked directly or indirectly by a user's code and managed and unmanaged resources can be disposed.
        /// If disposing=false, the method has been called by the runtime from inside the finalizer and you should not reference other objects. 
        ///   Only unmanaged resources can be disposed.
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            if (!this._Disposed)
            {
                // Releases the namespace handed to the constructor, so that object must not be
                // used after Dispose.
                if (disposing && null != this._NameSpace)
                {
                    // Free allocated CLR resources which implement IDisposable here
                    ThisAddIn.ReleaseComObject(this._NameSpace);
                    this._NameSpace = null;
                }
                this._Disposed = true;
            }
        }
        #endregion
    }
}
