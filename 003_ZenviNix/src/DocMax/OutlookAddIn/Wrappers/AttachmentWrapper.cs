/*
 * Wraps Outlook COM objects from NetOffice for the add-in: single attachments with file-type
 * checks by extension, an attachment selection with lazy access to its mail item, and the
 * explorers collection. ExplorersWrapper keeps one ExplorerWrapper per open explorer. It adds one
 * when Outlook reports a new explorer, and removes and disposes one when that explorer's Close
 * fires, raising its own events for both.
 */
using System;
using System.IO;
using System.Linq;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using ZenviNix.FileFormat;
using ZenviNix.FileFormat.Office;

namespace ZenviNix.DocMax.OutlookAddIn.Wrappers
{
    public class AttachmentWrapper : IAttachmentWrapper
    {
        public AttachmentWrapper(Attachment attachment)
        {
            Attachment = attachment;
        }

        public Attachment Attachment { get; private set; }

        public string FileName => Attachment.FileName;

        /// <summary>
        /// The extension includes the dot and is lowercased, so "Report.PDF" gives ".pdf". A name
        /// without an extension gives an empty string.
        /// </summary>
        private string Extension => (Path.GetExtension(FileName) ?? "").ToLowerInvariant();

        /// <summary>
        /// An attachment counts as an e-mail when Outlook reports it as an embedded item or when
        /// its extension is one of the e-mail extensions.
        /// </summary>
        public bool IsMailItem => Attachment.Type == (int)OlAttachmentType.olEmbeddeditem || DocumentSupportInfo.FileExtensions_Email.Contains(Extension);

        /// <summary>
        /// Every mail item counts as supported, whatever its extension.
        /// </summary>
        public bool IsSupportedDocumentType => DocumentSupportInfo.SupportedOutlookDocumentFileExtensions.Contains(Extension) || IsMailItem;

        public bool IsSupportedImageType => DocumentSupportInfo.SupportedOutlookImageFileExtensions.Contains(Extension);

        public bool IsInlineImage => EmailDetailUtils.IsInlineImage(Attachment);

        public void SaveAsFile(string path) => Attachment.SaveAsFile(path);

        public void Delete() => Attachment.Delete();

        public void Dispose()
        {
            // Clearing the field after releasing makes a second Dispose do nothing. Members used
            // after that throw on the null Attachment.
            if (Attachment != null)
            {
                ThisAddIn.ReleaseComObject(Attachment);
                Attachment = null;
            }
        }
    }

    public class AttachmentSelectionWrapper : IAttachmentSelectionWrapper
    {
        private MailItemWrapper _MailItemWrapper;

        public AttachmentSelectionWrapper(AttachmentSelection attachmentSelection)
        {
            AttachmentSelection = attachmentSelection;
        }

        public AttachmentSelection AttachmentSelection { get; private set; }

        /// <summary>
        /// Outlook collections start at index 1, hence the range 1..Count; a null selection gives
        /// no attachments. Each read builds new wrappers, and this class never disposes them.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IAttachmentWrapper> Attachments =>
            Enumerable.Range(1, AttachmentSelection?.Count ?? 0).Select(index => (IAttachmentWrapper)new AttachmentWrapper(AttachmentSelection[index])).ToList();

        /// <summary>
        /// The mail item that holds the selected attachments.
        /// </summary>
        public IMailItemWrapper MailItemWrapper
        {
            get
            {
                // The mail item comes from the first selected attachment's Parent and is cached.
                // The cast throws if that parent is not a MailItem, and an empty selection gives
                // null.
                if (_MailItemWrapper == null && AttachmentSelection != null && AttachmentSelection.Count > 0)
                {
                    _MailItemWrapper = new MailItemWrapper((MailItem)AttachmentSelection[1].Parent);
                }
                return _MailItemWrapper;
            }
        }

        public void Dispose()
        {
            // Only the cached mail item wrapper is disposed; the selection itself is just dropped,
            // not released.
            _MailItemWrapper?.Dispose();
            _MailItemWrapper = null;
            AttachmentSelection = null;
        }
    }

    /// <summary>
    /// Keeps an ExplorerWrapper for each open explorer and tells when one opens or closes.
    /// </summary>
    public class ExplorersWrapper : IDisposable
    {
        private Explorers _Explorers;
        private readonly System.Collections.Generic.List<ExplorerWrapper> _RegisteredExplorers = new System.Collections.Generic.List<ExplorerWrapper>();

        public ExplorersWrapper(Explorers explorers)
        {
            _Explorers = explorers;
            // Explorers already open are registered here, counting from 1, before the event is
            // hooked for later ones.
            for (int index = 1; index <= explorers.Count; index++)
            {
                Register(explorers[index]);
            }
            _Explorers.NewExplorerEvent += Explorers_NewExplorer;
        }

        /// <summary>
        /// Returns a copy, so callers can enumerate it while explorers open and close.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ExplorerWrapper> RegisteredExplorers => _RegisteredExplorers.ToList();

        public event EventHandler<ExplorerEventArgs> NewExplorer;

        public event EventHandler<ExplorerEventArgs> ExplorerDeregistering;

        private ExplorerWrapper Register(Explorer explorer)
        {
            var explorerWrapper = new ExplorerWrapper(explorer);
            explorerWrapper.Close += ExplorerWrapper_Close;
            _RegisteredExplorers.Add(explorerWrapper);
            return explorerWrapper;
        }

        private void Explorers_NewExplorer(_Explorer explorer)
        {
            // The new explorer is registered before NewExplorer is raised, so handlers already
            // find it in RegisteredExplorers.
            NewExplorer?.Invoke(this, new ExplorerEventArgs(Register((Explorer)explorer)));
        }

        private void ExplorerWrapper_Close(object sender, EventArgs e)
        {
            var explorerWrapper = (ExplorerWrapper)sender;
            // ExplorerDeregistering fires while the wrapper is still registered and not yet
            // disposed, so handlers can still use it.
            ExplorerDeregistering?.Invoke(this, new ExplorerEventArgs(explorerWrapper));
            explorerWrapper.Close -= ExplorerWrapper_Close;
            _RegisteredExplorers.Remove(explorerWrapper);
            explorerWrapper.Dispose();
        }

        public void Dispose()
        {
            if (_Explorers == null) return;
            _Explorers.NewExplorerEvent -= Explorers_NewExplorer;
            // The remaining wrappers are disposed without unhooking Close and without raising
            // ExplorerDeregistering for them.
            foreach (var explorerWrapper in _RegisteredExplorers) explorerWrapper.Dispose();
            _RegisteredExplorers.Clear();
            _Explorers = null;
        }
    }
}
