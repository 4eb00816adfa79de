using System;
using NetOffice.OutlookApi;

namespace ZenviNix.DocMax.OutlookAddIn.Wrappers
{
    /// <summary>
    /// Wraps a property accessor for typed reads by MAPI schema name. Dispose passes the accessor
    /// to ThisAddIn.ReleaseComObject.
    /// </summary>
    public class PropertyAccessorWrapper : IDisposable
    {
        #region Members

        private PropertyAccessor _PropertyAccessor;

        private bool _Disposed;
        #endregion Members

        #region Constructors

        public PropertyAccessorWrapper(PropertyAccessor propertyAccessor)
        {
            this._PropertyAccessor = propertyAccessor;
        }

        #endregion

        #region Properties

        public PropertyAccessor PropertyAccessor
        {
            get
            {
                return this._PropertyAccessor;
            }
        }

        #endregion

        #region Public Methods

        public int GetIntProperty(string schemaName)
        {
            // The cast unboxes, so the value must come back as a boxed int; any other type throws
            // InvalidCastException.
            return (int)this.PropertyAccessor.GetProperty(schemaName);
        }

        public string GetStringProperty(string propertyName)
        {
            // A value that is not a string throws InvalidCastException, while null passes through
            // as null.
            return (string)this.PropertyAccessor.GetProperty(propertyName);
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
                if (disposing && null != this._PropertyAccessor)
                {
                    // Free allocated CLR resources which implement IDisposable here
                    ThisAddIn.ReleaseComObject(this._PropertyAccessor);
                    this._PropertyAccessor = null;
                }
                this._Disposed = true;
            }
        }
        #endregion
    }
}
