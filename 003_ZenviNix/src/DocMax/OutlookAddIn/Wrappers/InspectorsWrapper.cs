using System;
using NetOffice.OutlookApi;

namespace ZenviNix.DocMax.OutlookAddIn.Wrappers
{
    /// <summary>
    /// Wraps the inspectors collection and re-raises each new inspector as an InspectorWrapper.
    /// </summary>
    public class InspectorsWrapper : IDisposable
    {
        #region Members

        private Inspectors _Inspectors;

        private bool _Disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// A null collection is accepted, and nothing is hooked then.
        /// </summary>
        public InspectorsWrapper(Inspectors inspectors)
        {
            this._Inspectors = inspectors;
            if (null != this._Inspectors)
            {
                this._Inspectors.NewInspectorEvent += new Inspectors_NewInspectorEventHandler(Inspectors_NewInspector);
            }
        }

        #endregion

        #region Properties

        public Inspectors Inspectors
        {
            get
            {
                return this._Inspectors;
            }
        }

        #endregion

        #region EventHandlers

        private void Inspectors_NewInspector(NetOffice.OutlookApi._Inspector inspector)
        {
            // The wrapper is disposed as soon as the handlers return. Handlers must not keep it,
            // or its MailItemWrapper, for later use.
            using (InspectorWrapper inspectorWrapper = new InspectorWrapper((Inspector)inspector))
            {
                if (this.NewInspector != null)
                {
                    this.NewInspector(this, new InspectorEventArgs(inspectorWrapper));
                }
            }
        }

        #endregion

        #region Events

        public event EventHandler<InspectorEventArgs> NewInspector;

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
                // Unhooks before releasing so no further NewInspector calls reach this wrapper.
                // With a null collection both steps are skipped.
                if (disposing && null != this._Inspectors)
                {
                    // Free allocated CLR resources which implement IDisposable here
                    this._Inspectors.NewInspectorEvent -= new Inspectors_NewInspectorEventHandler(Inspectors_NewInspector);
                    ThisAddIn.ReleaseComObject(this._Inspectors);
                    this._Inspectors = null;
                }
                this._Disposed = true;
            }
        }
        #endregion
    }
}
