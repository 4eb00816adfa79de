using System;
using NetOffice.OutlookApi.Enums;
using NetOffice.OutlookApi;

namespace ZenviNix.DocMax.OutlookAddIn.Wrappers
{
    /// <summary>
    /// Wraps one inspector window and lazily exposes its current item as a MailItemWrapper when
    /// that item is a mail item.
    /// </summary>
    public class InspectorWrapper : IInspectorWrapper, IAttachmentSelector, IDisposable
    {
        #region Members

        private Inspector _Inspector;
        private MailItemWrapper _MailItemWrapper;
        private IAttachmentSelectionWrapper _AttachmentSelectionWrapper;

        private bool _Disposed;

        #endregion

        #region Constructors

        /// <summary>
        /// No events are hooked. Dispose passes the inspector given here to
        /// ThisAddIn.ReleaseComObject.
        /// </summary>
        public InspectorWrapper(Inspector inspector)
        {
            this._Inspector = inspector;
        }

        #endregion Constructors

        #region Properties

        public Inspector Inspector
        {
            get
            {
                return this._Inspector;
            }
        }

        public bool IsValid
        {
            get
            {
                return this.Inspector != null;
            }
        }

        public MailItemWrapper MailItemWrapper
        {
            get
            {
                // The wrapper is cached once created. When the current item is not a mail item,
                // that item is released and null is returned. The next read then queries
                // CurrentItem again.
                if (this._MailItemWrapper == null)
                {
                    if (this.Inspector.CurrentItem is object item)
                    {
                        if (item is MailItem mailItem)
                        {
                            this._MailItemWrapper = new MailItemWrapper(mailItem);
                        }
                        else
                        {
                            ThisAddIn.ReleaseComObject(item);
                        }
                        item = null;
                    }
                }
                return this._MailItemWrapper;
            }
        }

        /// <summary>
        /// Reading this creates and caches the MailItemWrapper as a side effect.
        /// </summary>
        public bool IsInspectorForMailItem
        {
            get
            {
                return this.MailItemWrapper != null;
            }
        }

        IMailItemWrapper IInspectorWrapper.MailItemWrapper
        {
            get
            {
                return this.MailItemWrapper;
            }
        }

        public IAttachmentSelectionWrapper SelectedAttachments
        {
            get
            {
                // Created once and kept until Dispose.
                if (null == this._AttachmentSelectionWrapper)
                {
                    this._AttachmentSelectionWrapper = new AttachmentSelectionWrapper(this.Inspector.AttachmentSelection);
                }
                return this._AttachmentSelectionWrapper;
            }
        }
        #endregion Properties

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
                if (disposing)
                {
                    // Release held collections and wrappers first
                    if (null != this._AttachmentSelectionWrapper)
                    {
                        this._AttachmentSelectionWrapper.Dispose();
                        this._AttachmentSelectionWrapper = null;
                    }

                    // The mail item wrapper and attachment selection are released before the
                    // inspector they were taken from.
                    if (null != this._MailItemWrapper)
                    {
                        this._MailItemWrapper.Dispose();
                        this._MailItemWrapper = null;
                    }

                    if (null != this._Inspector)
                    {
                        ThisAddIn.ReleaseComObject(this._Inspector);
                        this._Inspector = null;
                    }
                }
                this._Disposed = true;
            }
        }
        #endregion
    }
}
