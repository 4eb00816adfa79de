/*
 * Declares the views of Outlook objects that the rest of the add-in works through: mail items,
 * their attachments, attachment selections, and the explorer and inspector windows. Apart from the
 * SaveAs overload that takes OlSaveAsType, every member uses plain .NET types, so code written
 * against these interfaces can work with any implementation of them.
 */
using System;
using System.Collections.Generic;
using NetOffice.OutlookApi.Enums;

namespace ZenviNix.DocMax.OutlookAddIn.Wrappers
{
    /// <summary>
    /// A mail item as DocumentAdder reads, saves and marks it.
    /// </summary>
    public interface IMailItemWrapper : IDisposable
    {
        string OutlookEntryId { get; }
        string OutlookMessageId { get; }
        string OutlookStoreId { get; }
        string OutlookFolderName { get; }
        string OutlookFolderFullFolderPath { get; }
        string SmtpHeader { get; }
        DateTime SentDateTime { get; }
        DateTime ReceivedDateTime { get; }
        string SenderSmtpAddress { get; }
        /// <summary>
        /// To, CC and BCC recipients come as three separate sequences of SMTP addresses, alongside
        /// the single sender address.
        /// </summary>
        IEnumerable<string> RecipientSmtpAddresses { get; }
        IEnumerable<string> CCSmtpAddresses { get; }
        IEnumerable<string> BccSmtpAddresses { get; }
        string Subject { get; }
        string Body { get; }
        string BodyHtml { get; }
        byte[] BodyRtf { get; }
        IEnumerable<IAttachmentWrapper> Attachments { get; }
        /// <summary>
        /// Categories is read and written as one string, while AddCategory adds a single name to
        /// it.
        /// </summary>
        string Categories { get; set; }
        void AddCategory(string categoryName);
        void ClearCustomProperties();
        bool HasCustomProperty { get; }
        bool CanSave();
        void Save();
        void SaveAs(string path);
        /// <summary>
        /// The one-argument SaveAs leaves the file format to the implementation; this overload
        /// names the format explicitly.
        /// </summary>
        void SaveAs(string path, OlSaveAsType type);
    }

    public interface IAttachmentWrapper : IDisposable
    {
        string FileName { get; }
        bool IsMailItem { get; }
        void SaveAsFile(string path);
        void Delete();
    }

    /// <summary>
    /// The attachments selected in one mail item.
    /// </summary>
    public interface IAttachmentSelectionWrapper : IDisposable
    {
        IEnumerable<IAttachmentWrapper> Attachments { get; }
        /// <summary>
        /// AttachmentSelectionWrapper returns null here when nothing is selected.
        /// </summary>
        IMailItemWrapper MailItemWrapper { get; }
    }

    public interface IAttachmentSelector
    {
        IAttachmentSelectionWrapper SelectedAttachments { get; }
    }

    public interface IExplorerWrapper
    {
        IEnumerable<IMailItemWrapper> SelectedMailItems { get; }
        IMailItemWrapper GetActiveInlineResponse();
    }

    public interface IInspectorWrapper
    {
        bool IsInspectorForMailItem { get; }
        IMailItemWrapper MailItemWrapper { get; }
    }
}
