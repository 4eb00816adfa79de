using System;
using System.Linq;
using NetOffice.OutlookApi;

namespace ZenviNix.DocMax.OutlookAddIn.Wrappers
{
    /// <summary>
    /// Wraps one user property. Dispose passes it to ThisAddIn.ReleaseComObject, so Value and
    /// Delete are only usable before that.
    /// </summary>
    public class UserPropertyWrapper : IDisposable
    {
        #region Members

        private UserProperty _UserProperty;

        private bool _Disposed;
        #endregion Members

        #region Constructors

        public UserPropertyWrapper(UserProperty userProperty)
        {
            this._UserProperty = userProperty;
        }
        #endregion

        #region Properties

        public UserProperty UserProperty
        {
            get
            {
                return this._UserProperty;
            }
        }

        #endregion

        #region Public

        public string Value
        {
            get
            {
                // Whatever type is stored is returned as its ToString text.
                return this.UserProperty.Value.ToString();
            }
            set
            {
                // Only string values are written through this wrapper.
                this.UserProperty.Value = value;
            }
        }

        public void Delete()
        {
            // After deleting, the wrapper still holds the reference until Dispose releases it.
            this.UserProperty.Delete();
        }
        #endregion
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
                if (disposing && null != this._UserProperty)
                {
                    // Free allocated CLR resources which implement IDisposable here
                    ThisAddIn.ReleaseComObject(this._UserProperty);
                    this._UserProperty = null;
                }
                this._Disposed = true;
            }
        }
        #endregion
    }
}
