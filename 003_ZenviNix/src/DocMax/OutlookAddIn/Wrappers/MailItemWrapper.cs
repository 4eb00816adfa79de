/*
 * Wraps one Outlook mail item and exposes its identifiers, folder data, addresses, bodies,
 * attachments and categories. Most values are read lazily and cached in fields, so each COM object
 * or property is fetched once. A user property on the item stores the send option as the enum's
 * name: SetDefaultSendOption fills it from the settings only when it is absent, and
 * ClearCustomProperties deletes it. Helper wrappers for user properties, the property accessor,
 * recipients and the parent are created on first use and owned here. Dispose releases attachments
 * and helpers before the mail item itself.
 */
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using ZenviNix.FileFormat.Office;
using System;
using System.Collections.Generic;

namespace ZenviNix.DocMax.OutlookAddIn.Wrappers
{
    public class MailItemWrapper : IMailItemWrapper, IDisposable
    {
        #region Members

        /// <summary>
        /// Name of the item-level user property that stores the send option. It is found
        /// case-insensitively and is created as a text property on the first non-null write.
        /// </summary>
        private const string USER_PROPERTY_SEND_OPTION = "UserPropertySendOption";

        /// <summary>
        /// Schema names read through the property accessor. The message id and transport headers
        /// are read as strings; PR_ACCESS is read as an integer bitfield by CanSave.
        /// </summary>
        private const string PR_INTERNET_MESSAGE_ID = "http://schemas.microsoft.com/mapi/proptag/0x1035001E";
        private const string PR_TRANSPORT_MESSAGE_HEADERS = "http://schemas.microsoft.com/mapi/proptag/0x007D001E";
        private const string PR_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
        private const string PR_ACCESS = "http://schemas.microsoft.com/mapi/proptag/0x0FF40003";

        // PropertyAccessorWrapper PR_ACCESS bitfield
        private const int MAPI_ACCESS_MODIFY = 0x00000001;

        private MailItem _MailItem;

        // This could be a Store or a Folder
        private object _Parent;

        /// <summary>
        /// Each helper is created by its getter on first use and released in Dispose. Null means
        /// not yet created.
        /// </summary>
        private UserPropertiesWrapper _UserProperties;
        private Recipients _Recipients;

        private PropertyAccessorWrapper _PropertyAccessorWrapper;

        /// <summary>
        /// Caches for lazily read values, where null means not yet read. A value that comes back
        /// null is queried again on the next access.
        /// </summary>
        private string _MessageId;
        private string _OutlookStoreId;
        private string _OutlookFolderName;
        private string _OutlookFolderFullFolderPath;
        private string _SmtpHeader;
        private string _SenderSmtpAddress;
        private List<string> _RecipientSmtpAddresses;
        private List<string> _CCSmtpAddresses;
        private List<string> _BccSmtpAddresses;
        /// <summary>
        /// Holds only the attachments that passed the filter in Attachments. This instance disposes
        /// them.
        /// </summary>
        private List<IAttachmentWrapper> _Attachments;

        private bool _Disposed;

        #endregion Members

        #region Constructors

        /// <summary>
        /// Takes ownership of the mail item: Dispose disposes it last.
        /// </summary>
        public MailItemWrapper(MailItem mailItem)
        {
            this._MailItem = mailItem;
        }

        #endregion

        #region Properties

        public MailItem MailItem
        {
            get
            {
                return this._MailItem;
            }
        }

        /// <summary>
        /// Returns the enum's zero value when no valid option is stored. A set always passes a
        /// non-null value, so the setter stores the option's name.
        /// </summary>
        internal SendEmailAddOption SendOption
        {
            get
            {
                return this.SendOptionInternal.GetValueOrDefault();
            }
            set
            {
                this.SendOptionInternal = value;
            }
        }

        /// <summary>
        /// Parses the stored text with Enum.TryParse, so an empty, missing or unparsable value
        /// yields null. For example, a stored member name parses to that member, while "bogus"
        /// yields null.
        /// </summary>
        private SendEmailAddOption? SendOptionInternal
        {
            get
            {
                SendEmailAddOption? sendOption = null;

                string optionValue = this.UserProperties.GetStringUserProperty(USER_PROPERTY_SEND_OPTION);
                if (!string.IsNullOrEmpty(optionValue) &&
                    Enum.TryParse(optionValue, out SendEmailAddOption option))
                {
                    sendOption = option;
                }
                return sendOption;
            }
            // A null value becomes a null string, which SetStringUserProperty handles by deleting
            // the property instead of storing text.
            set
            {
                string optionValue = value?.ToString();
                this.UserProperties.SetStringUserProperty(USER_PROPERTY_SEND_OPTION, optionValue);
            }
        }

        /// <summary>
        /// Returns null when the parent is not a Folder, for example a Store. In that case the
        /// folder-based properties below stay null.
        /// </summary>
        private Folder Folder
        {
            get
            {
                if (null == this._Parent)
                {
                    // Only call the Parent property once, because each call returns a new wrapper and leaves the previous one an orphan.
                    this._Parent = this.MailItem.Parent;
                }
                return this._Parent as Folder;
            }
        }

        /// <summary>
        /// Created on first use, so merely constructing the wrapper touches no item properties.
        /// </summary>
        private UserPropertiesWrapper UserProperties
        {
            get
            {
                if (null == this._UserProperties)
                {
                    this._UserProperties = new UserPropertiesWrapper(this.MailItem.UserProperties);
                }
                return this._UserProperties;
            }
        }

        private Recipients Recipients
        {
            get
            {
                if (null == this._Recipients)
                {
                    this._Recipients = this.MailItem.Recipients;
                }
                return this._Recipients;
            }
        }

        /// <summary>
        /// Created once; both string reads and CanSave share this single accessor.
        /// </summary>
        private PropertyAccessorWrapper PropertyAccessor
        {
            get
            {
                if (null == this._PropertyAccessorWrapper)
                {
                    this._PropertyAccessorWrapper = new PropertyAccessorWrapper(this.MailItem.PropertyAccessor);
                }
                return this._PropertyAccessorWrapper;
            }
        }

        #endregion

        #region Public

        /// <summary>
        /// Returns null, after releasing the item, when the shared item is not a mail item. The
        /// caller owns and must dispose a returned wrapper. The NameSpaceWrapper retries the open
        /// while the file is locked, and disposing it at the end of the using block releases the
        /// session object passed in.
        /// </summary>
        public static IMailItemWrapper Open(_NameSpace session, string path)
        {
            IMailItemWrapper mailItem = null;

            using (NameSpaceWrapper nameSpaceWrapper = new NameSpaceWrapper((NameSpace)session))
            {
                if (nameSpaceWrapper.OpenSharedItem(path) is object item)
                {
                    if (item is MailItem mi)
                    {
                        mailItem = new MailItemWrapper(mi);
                    }
                    else
                    {
                        ThisAddIn.ReleaseComObject(item);
                    }
                    item = null;
                }
            }
            return mailItem;
        }

        /// <summary>
        /// Writes only when no valid option is stored and the configured default is not unknown. An
        /// option already on the item, for example one set by the user, is never overwritten.
        /// </summary>
        public void SetDefaultSendOption()
        {
            if ((!this.SendOptionInternal.HasValue) &&
                (Properties.Settings.Default.SendEmailAddOption != SendEmailAddOption.unknown))
            {
                this.SendOptionInternal = Properties.Settings.Default.SendEmailAddOption;
            }
        }

        /// <summary>
        /// Scans every recipient and keeps those whose Type equals the requested kind. Each match
        /// adds exactly one entry, whatever GetSMTPAddress returns. Warnings are collected during
        /// the scan and logged after it.
        /// </summary>
        private void PopulateAddressList(IList<string> addressListToPopulate, OlMailRecipientType recipientType)
        {
            List<string> warnings = new List<string>();
            // Recipients is a 1-based COM collection, so the loop runs from 1 through Count
            // inclusive.
            for (int index = 1; index <= Recipients.Count; index++)
            {
                Recipient recipient = Recipients[index];
                if (recipient.Type == (int)recipientType)
                {
                    AddressEntry entry = recipient.AddressEntry;
                    addressListToPopulate.Add(EmailDetailUtils.GetSMTPAddress(entry, warnings));
                    entry = null;
                }
                recipient = null;
            }

            foreach (string warning in warnings)
            {
                Log.WriteWarning(warning);
            }
        }

        #endregion Public

        #region IMailItemWrapper

        public string OutlookEntryId
        {
            get
            {
                return this.MailItem.EntryID;
            }
        }

        public string OutlookMessageId
        {
            get
            {
                // Only call the PropertyAccessor property once, because each call returns a new wrapper and leaves the previous one an orphan.
                if (this._MessageId == null)
                {
                    this._MessageId = this.PropertyAccessor.GetStringProperty(PR_INTERNET_MESSAGE_ID);
                }
                return this._MessageId;
            }
        }

        /// <summary>
        /// Cached after the first non-null read. When the parent is not a Folder, the value stays
        /// null and the cached Folder getter is checked on each access.
        /// </summary>
        public string OutlookStoreId
        {
            get
            {
                if ((null == this._OutlookStoreId) && (null != this.Folder))
                {
                    this._OutlookStoreId = this.Folder.StoreID;
                }
                return this._OutlookStoreId;
            }
        }

        public string OutlookFolderName
        {
            get
            {
                if ((null == this._OutlookFolderName) && (null != this.Folder))
                {
                    this._OutlookFolderName = this.Folder.Name;
                }
                return this._OutlookFolderName;
            }
        }

        public string OutlookFolderFullFolderPath
        {
            get
            {
                if ((null == this._OutlookFolderFullFolderPath) && (null != this.Folder))
                {
                    this._OutlookFolderFullFolderPath = this.Folder.FullFolderPath;
                }
                return this._OutlookFolderFullFolderPath;
            }
        }

        public string SmtpHeader
        {
            get
            {
                // Only call the PropertyAccessor property once, because each call returns a new wrapper and leaves the previous one an orphan.
                if (this._SmtpHeader == null)
                {
                    this._SmtpHeader = this.PropertyAccessor.GetStringProperty(PR_TRANSPORT_MESSAGE_HEADERS);
                }
                return this._SmtpHeader;
            }
        }

        public DateTime SentDateTime
        {
            get
            {
                return this.MailItem.SentOn;
            }
        }

        public DateTime ReceivedDateTime
        {
            get
            {
                return this.MailItem.ReceivedTime;
            }
        }

        /// <summary>
        /// Warnings from GetSenderAddress are logged only on the call that computes the address.
        /// Later calls return the cached value and log nothing.
        /// </summary>
        public string SenderSmtpAddress
        {
            get
            {
                List<string> warnings = new List<string>();

                if (this._SenderSmtpAddress == null)
                {
                    this._SenderSmtpAddress = EmailDetailUtils.GetSenderAddress(this.MailItem, warnings);

                    foreach (string warning in warnings)
                    {
                        Log.WriteWarning(warning);
                    }
                }
                return this._SenderSmtpAddress;
            }
        }

        /// <summary>
        /// Each list filters the same cached Recipients collection by type on first access. The To,
        /// CC and BCC lists are built and cached independently.
        /// </summary>
        public IEnumerable<string> RecipientSmtpAddresses
        {
            get
            {
                if (this._RecipientSmtpAddresses == null)
                {
                    this._RecipientSmtpAddresses = new List<string>();
                    PopulateAddressList(this._RecipientSmtpAddresses, OlMailRecipientType.olTo);
                }
                return this._RecipientSmtpAddresses;
            }
        }

        public IEnumerable<string> CCSmtpAddresses
        {
            get
            {
                if (this._CCSmtpAddresses == null)
                {
                    this._CCSmtpAddresses = new List<string>();
                    PopulateAddressList(this._CCSmtpAddresses, OlMailRecipientType.olCC);
                }
                return this._CCSmtpAddresses;
            }
        }

        public IEnumerable<string> BccSmtpAddresses
        {
            get
            {
                if (this._BccSmtpAddresses == null)
                {
                    this._BccSmtpAddresses = new List<string>();
                    PopulateAddressList(this._BccSmtpAddresses, OlMailRecipientType.olBCC);
                }
                return this._BccSmtpAddresses;
            }
        }

        public string Subject
        {
            get
            {
                return this.MailItem.Subject;
            }
        }

        public string Body
        {
            get
            {
                return this.MailItem.Body;
            }
        }

        public string BodyHtml
        {
            get
            {
                return this.MailItem.HTMLBody;
            }
        }

        public byte[] BodyRtf
        {
            get
            {
                // RTFBody comes back as object, so it is cast to the byte array.
                return (byte[])this.MailItem.RTFBody;
            }
        }

        /// <summary>
        /// Keeps supported documents, inline or not, and supported images that are not inline. For
        /// example, a supported image embedded in the body is dropped, while the same image
        /// attached normally is kept. Unsupported types are dropped.
        /// </summary>
        public IEnumerable<IAttachmentWrapper> Attachments
        {
            get
            {
                if (this._Attachments == null)
                {
                    this._Attachments = new List<IAttachmentWrapper>();
                    Attachments attachments = this.MailItem.Attachments;
                    for (int index = 1; index <= attachments.Count; index++)
                    {
                        // Each attachment is wrapped before it is tested. A rejected wrapper is
                        // disposed at once so its COM object is not held.
                        AttachmentWrapper attachmentWrapper = new AttachmentWrapper(attachments[index]);
                        // Skip inline images, keep supported documents and other supported images
                        if (attachmentWrapper.IsSupportedDocumentType ||
                            (attachmentWrapper.IsSupportedImageType && !attachmentWrapper.IsInlineImage))
                        {
                            this._Attachments.Add(attachmentWrapper);
                        }
                        else
                        {
                            attachmentWrapper.Dispose();
                        }
                        attachmentWrapper = null;
                    }
                    attachments = null;
                }
                return this._Attachments;
            }
        }

        /// <summary>
        /// The setter stores an empty string for null, so callers can clear all categories with
        /// null.
        /// </summary>
        public string Categories
        {
            get
            {
                return this.MailItem.Categories;
            }
            set
            {
                this.MailItem.Categories = value ?? string.Empty;
            }
        }

        /// <summary>
        /// Categories are kept as one comma-separated string. For example, "Red,Blue" plus "Green"
        /// becomes "Red,Blue,Green", while adding "Red" leaves it unchanged. The presence test is a
        /// substring Contains on the whole string.
        /// </summary>
        public void AddCategory(string categoryName)
        {
            if(string.IsNullOrWhiteSpace(this.MailItem.Categories))
            {
                this.MailItem.Categories = categoryName;
            }
            else if(!this.MailItem.Categories.Contains(categoryName))
            {
                this.MailItem.Categories = this.MailItem.Categories +  "," + categoryName;
            }
        }

        /// <summary>
        /// Passing null makes SetStringUserProperty delete the send-option property rather than
        /// store an empty value.
        /// </summary>
        public void ClearCustomProperties()
        {
            this.UserProperties.SetStringUserProperty(USER_PROPERTY_SEND_OPTION, null);
        }

        /// <summary>
        /// True only when the send-option property exists with a non-empty value.
        /// </summary>
        public bool HasCustomProperty
        {
            get
            {
                return !string.IsNullOrEmpty(this.UserProperties.GetStringUserProperty(USER_PROPERTY_SEND_OPTION));
            }
        }

        /// <summary>
        /// Tests the modify bit of PR_ACCESS. For example, a value of 3 gives 3 &amp; 1 = 1, so it
        /// returns true; a value of 2 gives 0, so it returns false.
        /// </summary>
        public bool CanSave()
        {
            int prAccessValue = this.PropertyAccessor.GetIntProperty(PR_ACCESS);

            return ((prAccessValue & MAPI_ACCESS_MODIFY) == MAPI_ACCESS_MODIFY);
        }

        public void Save()
        {
            this.MailItem.Save();
        }

        /// <summary>
        /// Saves in the MSG format.
        /// </summary>
        public void SaveAs(string path)
        {
            this.SaveAs(path, OlSaveAsType.olMSG);
        }

        public void SaveAs(string path, OlSaveAsType type)
        {
            this.MailItem.SaveAs(path, type);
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
            // Releases children before the item they came from: attachments, property accessor,
            // recipients, parent, user properties, and finally the mail item. The _Disposed flag
            // makes a repeated call do nothing.
            if (!this._Disposed)
            {
                if (disposing)
                {
                    // Dispose any held collections first
                    if (this._Attachments != null)
                    {
                        foreach (IAttachmentWrapper attachmentWrapper in this._Attachments)
                        {
                            attachmentWrapper.Dispose();
                        }
                        this._Attachments = null;
                    }

                    if (this._PropertyAccessorWrapper != null)
                    {
                        this._PropertyAccessorWrapper.Dispose();
                        this._PropertyAccessorWrapper = null;
                    }

                    if (null != this._Recipients)
                    {
                        this._Recipients.Dispose();
                        this._Recipients = null;
                    }

                    if (null != this._Parent)
                    {
                        // The parent is disposed only if its object implements IDisposable. Either
                        // way the reference is dropped.
                        if (_Parent is IDisposable disposable)
                        {
                            disposable.Dispose();
                        }
                        this._Parent = null;
                    }

                    if (null != this._UserProperties)
                    {
                        this._UserProperties.Dispose();
                        this._UserProperties = null;
                    }

                    // Now release the item itself
                    if (null != this._MailItem)
                    {
                        // The mail item is released last because every helper above was obtained
                        // from it.
                        this._MailItem.Dispose();
                        this._MailItem = null;
                    }
                }
                this._Disposed = true;
            }
        }
        #endregion
    }
}
