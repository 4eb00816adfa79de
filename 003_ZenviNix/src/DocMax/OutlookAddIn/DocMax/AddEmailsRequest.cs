using System;
using System.Collections.Generic;

namespace ZenviNix.DocMax.OutlookAddIn.DocMax
{
    /// <summary>
    /// Files to add to one drive under one document profile.
    /// </summary>
    public class AddEmailsRequest
    {
        public EmailRequestOptionFlags Options { get; set; }
        public string DestinationBCMaxDriveManagerReference { get; set; }
        public long DocumentProfileId { get; set; }
        public List<EmailFileAddInfo> FilesToAdd { get; set; }
    }

    /// <summary>
    /// An e-mail file or an attachment file, with the e-mail it came from.
    /// </summary>
    public class EmailFileAddInfo
    {
        public bool IsMailItem { get; set; }
        public EmailAddInfo EmailInfo { get; set; }
        public string FileName { get; set; }
        public string MhtmlFileName { get; set; }
        public EmailAddBodyInfo EmailBodyInfo { get; set; }
        public string FullText { get; set; }
        public List<EmailFileAddInfo> Attachments { get; set; }
    }

    public class EmailAddInfo
    {
        public string Subject { get; set; }
        public string Sender { get; set; }
        public List<string> Recipients { get; set; }
        public List<string> RecipientsCC { get; set; }
        public List<string> RecipientsBCC { get; set; }
        public DateTime SentDateTime { get; set; }
    }

    public class EmailAddBodyInfo
    {
        public string Body { get; set; }
        public string BodyHtml { get; set; }
    }

    [Flags]
    public enum EmailRequestOptionFlags
    {
        None = 0,
        AdditionalDetailsRequired = 1,
        AddEmail = 2,
        IncludeAttachmentsWithEmail = 4,
        AddAttachments = 8
    }
}

namespace ZenviNix.DocMax.OutlookAddIn
{
    /// <summary>
    /// What the ribbon's options add. Adding goes ahead when the e-mail or its attachments are
    /// added, so IncludeAttachments and IncludeInlineAttachments stand for those two.
    /// </summary>
    [Flags]
    public enum EmailAttachmentOptions
    {
        None = 0,
        AddEmail = 1,
        IncludeAttachmentsWithEmail = 2,
        AddAttachments = 4,
        IncludeAttachments = AddEmail,
        IncludeInlineAttachments = AddAttachments
    }

    /// <summary>
    /// What happens to an e-mail when it is sent.
    /// </summary>
    public enum SendEmailAddOption
    {
        unknown,
        DoNotAdd,
        Add,
        AddWithDetails
    }
}
