/*
 * Wraps one Outlook Explorer window and re-raises its close and selection-change events to its own
 * clients. The COM Selection and the mail item wrappers built from it are cached lazily, and each
 * selection change disposes them so the next read of SelectedMailItems rebuilds from the new
 * selection. When an inline response opens, the default send option is applied to its mail item.
 * The attachment selection wrapper is created once and kept until Dispose. Dispose releases the
 * cached wrappers, then unhooks the three explorer events.
 */
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using System;
using System.Collections.Generic;

namespace ZenviNix.DocMax.OutlookAddIn.Wrappers
{
    public class ExplorerWrapper : IExplorerWrapper, IAttachmentSelector, IDisposable
    {
        #region Members

        private Explorer _Explorer;
        private Selection _Selection;
        /// <summary>
        /// Null means not yet built for the current selection. Every wrapper in the list is owned
        /// here and disposed on the next selection change or in Dispose.
        /// </summary>
        private List<IMailItemWrapper> _SelectedMailItems;
        private IAttachmentSelectionWrapper _AttachmentSelectionWrapper;

        private bool _Disposed;

        #endregion Members

        #region Constructors

        /// <summary>
        /// A null explorer is accepted: no events are hooked and IsValid reports false. Dispose
        /// must remove exactly these three handlers with the same methods.
        /// </summary>
        public ExplorerWrapper(Explorer explorer)
        {
            this._Explorer = explorer;
            if (null != this._Explorer)
            {
                this._Explorer.CloseEvent += new Explorer_CloseEventHandler(explorer_Close);
                this._Explorer.SelectionChangeEvent += new Explorer_SelectionChangeEventHandler(explorer_SelectionChange);
                this._Explorer.InlineResponseEvent += new Explorer_InlineResponseEventHandler(Explorer_InlineResponse);
            }
        }

        #endregion Constructors

        #region Properties

        public Explorer Explorer
        {
            get
            {
                return this._Explorer;
            }
        }

        public bool IsValid
        {
            get
            {
                return this.Explorer != null;
            }
        }

        #endregion Properties

        #region Event Handlers

        /// <summary>
        /// Cached wrappers are disposed before the Selection they came from is released. Both
        /// fields are then set to null so the lazy getters query the explorer again. Clients are
        /// notified only after this reset, so their reads see the new selection.
        /// </summary>
        private void explorer_SelectionChange()
        {
            // Release and invalidate previous data
            if (this._SelectedMailItems != null)
            {
                foreach (IMailItemWrapper mailItemWrapper in this._SelectedMailItems)
                {
                    mailItemWrapper.Dispose();
                }
            }
            if (null != this._Selection)
            {
                ThisAddIn.ReleaseComObject(this._Selection);
            }
            this._Selection = null;
            this._SelectedMailItems = null;

            // Raise to clients
            if (this.SelectionChange != null)
                this.SelectionChange(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only a mail item gets the default send option. The wrapper is disposed at the end of the
        /// using block, which releases the fetched response object.
        /// </summary>
        private void Explorer_InlineResponse(NetOffice.COMObject Item)
        {
            if (this.HasActiveInlineResponse)
            {
                using (MailItemWrapper mailItemWrapper = this.GetActiveInlineResponse())
                {
                    mailItemWrapper.SetDefaultSendOption();
                }
            }
        }

        private void explorer_Close()
        {
            // Raise to clients
            if (this.Close != null)
                this.Close(this, EventArgs.Empty);
        }

        #endregion Event Handlers

        #region Events

        public event EventHandler Close;

        public event EventHandler SelectionChange;

        #endregion Events

        #region Methods

        /// <summary>
        /// Each call fetches the active inline response again and returns a new wrapper. The caller
        /// owns it and must dispose it.
        /// </summary>
        public MailItemWrapper GetActiveInlineResponse()
        {
            return new MailItemWrapper((MailItem)Explorer.ActiveInlineResponse);
        }

        IMailItemWrapper IExplorerWrapper.GetActiveInlineResponse()
        {
            return this.GetActiveInlineResponse();
        }

        /// <summary>
        /// Fetches its own reference to the active inline response only to test it for null, and
        /// releases that reference before returning true.
        /// </summary>
        public bool HasActiveInlineResponse
        {
            get
            {
                object activeInlineResponse = this.Explorer.ActiveInlineResponse;
                if (activeInlineResponse == null)
                {
                    return false;
                }
                ThisAddIn.ReleaseComObject(activeInlineResponse);
                return true;
            }
        }

        #endregion

        #region Selection

        /// <summary>
        /// Built once per selection from the 1-based COM collection, looping from 1 through Count
        /// inclusive. For example, a selection of a mail, an appointment and a mail yields a list
        /// of two wrappers, and the appointment reference is released at once.
        /// </summary>
        public IEnumerable<IMailItemWrapper> SelectedMailItems
        {
            get
            {
                if (this._SelectedMailItems == null)
                {
                    this._SelectedMailItems = new List<IMailItemWrapper>();
                    for (int index = 1; index <= this.Selection.Count; index++)
                    {
                        object item = this.Selection[index];
                        if (item != null)
                        {
                            NetOffice.OutlookApi.MailItem mailItem;
                            if (null != (mailItem = item as NetOffice.OutlookApi.MailItem))
                            {
                                this._SelectedMailItems.Add(new MailItemWrapper(mailItem));
                            }
                            else
                            {
                                ThisAddIn.ReleaseComObject(item);
                            }
                            item = null;
                        }
                    }
                }

                return this._SelectedMailItems;
            }            
        }

        /// <summary>
        /// Cached until the next selection change or Dispose releases it, so every index read in
        /// one build of SelectedMailItems uses the same Selection object.
        /// </summary>
        private Selection Selection
        {
            get
            {
                if (null == this._Selection)
                {
                    this._Selection = this.Explorer.Selection;
                }
                return this._Selection;
            }
        }

        /// <summary>
        /// Created on the first read and kept for the lifetime of this wrapper. Selection changes
        /// do not reset it.
        /// </summary>
        public IAttachmentSelectionWrapper SelectedAttachments
        {
            get
            {
                if (null == this._AttachmentSelectionWrapper)
                {
                    this._AttachmentSelectionWrapper = new AttachmentSelectionWrapper(this.Explorer.AttachmentSelection);
                }
                return this._AttachmentSelectionWrapper;
            }
        }
        #endregion

        #region IDisposable

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases children before their parents: the attachment selection, then the mail item
        /// wrappers, then the Selection, and finally the explorer event hooks. The _Disposed flag
        /// makes a second call do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this._Disposed)
            {
                if (disposing)
                {
                    // Dispose any held collections first
                    if (null != this._AttachmentSelectionWrapper)
                    {
                        this._AttachmentSelectionWrapper.Dispose();
                        this._AttachmentSelectionWrapper = null;
                    }

                    if (this._SelectedMailItems != null)
                    {
                        foreach (IMailItemWrapper mailItemWrapper in this._SelectedMailItems)
                        {
                            mailItemWrapper.Dispose();
                        }
                        this._SelectedMailItems = null;
                    }

                    if (null != this._Selection)
                    {
                        ThisAddIn.ReleaseComObject(this._Selection);
                        this._Selection = null;
                    }

                    if (null != this._Explorer)
                    {
                        this._Explorer.CloseEvent -= new Explorer_CloseEventHandler(explorer_Close);
                        this._Explorer.SelectionChangeEvent -= new Explorer_SelectionChangeEventHandler(explorer_SelectionChange);
                        this._Explorer.InlineResponseEvent -= new Explorer_InlineResponseEventHandler(Explorer_InlineResponse);
                        this._Explorer = null;
                    }
                }
                this._Disposed = true;
            }
        }
        #endregion
    }
}
