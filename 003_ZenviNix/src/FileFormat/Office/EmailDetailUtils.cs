/*
 * Resolves SMTP addresses for the sender and recipients of Outlook mail items through NetOffice,
 * reads attachment content ids to spot inline images, and builds temp-folder paths for saving a
 * mail under a name taken from text. Every address lookup ends in GetSMTPAddress, which tries the
 * source suited to the entry type and falls back to the display name. Problems are reported as
 * text in an optional warnings list instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;

using ZenviNix.Core.Extensions.StringExtensions;
using ZenviNix.Core.IO;

namespace ZenviNix.FileFormat.Office
{
    public static class EmailDetailUtils
    {
        /// <summary>
        /// Major version numbers as produced by GetOfficeVersion; GetSenderAddress compares against
        /// OFFICE_2007 to choose how it finds the sender entry.
        /// </summary>
        public const int OFFICE_2007 = 12;
        public const int OFFICE_2010 = 14;
        public const int OFFICE_2013 = 15;

        //https://msdn.microsoft.com/en-us/library/office/cc765775.aspx
        private const string PR_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
        private const string PR_ATTACH_CONTENT_ID = "http://schemas.microsoft.com/mapi/proptag/0x3712001F";

        /// <summary>
        /// Parses the application's dotted version string and keeps the first part, so
        /// "16.0.0.1234" yields 16.
        /// </summary>
        public static int GetOfficeVersion(_Application application)
        {
            var version = new Version(application.Version);
            return version.Major;
        }

        public static string GetStringProperty(AddressEntry addressEntry, string propertyName)
        {
            return (string)addressEntry.PropertyAccessor.GetProperty(propertyName);
        }

        /// <summary>
        /// SMTP senders are read straight from the item. Any other sender type goes through an
        /// AddressEntry and GetSMTPAddress, and the result is null when no entry is found.
        /// </summary>
        public static string GetSenderAddress(MailItem mailItem, List<string> warnings)
        {
            string address = string.Empty;

            if (mailItem.SenderEmailType == "SMTP")
            {
                address = mailItem.SenderEmailAddress;
            }
            else
            {
                using (var sender = GetOfficeVersion(mailItem.Application) == OFFICE_2007
                    ? GetSenderAddressEntry2007(mailItem)
                    : mailItem.Sender)
                {
                    address = GetSMTPAddress(sender, warnings);
                }
            }

            return address;
        }

        /// <summary>
        /// Resolves the sender by creating a MAPI recipient from SenderEmailAddress and taking its
        /// AddressEntry; returns null when no recipient comes back.
        /// </summary>
        public static AddressEntry GetSenderAddressEntry2007(MailItem mailItem)
        {
            AddressEntry senderAddressEntry = null;
            var namespaceMAPI = mailItem.Application.GetNamespace("MAPI");
            var recipient = namespaceMAPI.CreateRecipient(mailItem.SenderEmailAddress);
            if (recipient != null)
            {
                senderAddressEntry = recipient.AddressEntry;
            }

            return senderAddressEntry;
        }

        /// <summary>
        /// Returns null for a null entry. Otherwise it starts from the display name, so a failed
        /// lookup still yields a readable value.
        /// </summary>
        public static string GetSMTPAddress(AddressEntry addressEntry, List<string> warnings)
        {
            string address = null;

            if (addressEntry != null)
            {
                address = addressEntry.Name;

                try
                {
                    switch (addressEntry.AddressEntryUserType)
                    {
                        case OlAddressEntryUserType.olOutlookContactAddressEntry:
                            {
                                // Contact entries try Email1, then Email2, then Email3, and take
                                // the first non-empty one.
                                var contact = addressEntry.GetContact();
                                if (contact != null)
                                {
                                    address = contact.Email1Address;
                                    if (string.IsNullOrEmpty(address))
                                    {
                                        address = contact.Email2Address;

                                        if (string.IsNullOrEmpty(address))
                                        {
                                            address = contact.Email3Address;
                                        }
                                    }
                                }
                            }
                            break;
                        case OlAddressEntryUserType.olExchangeUserAddressEntry:
                        case OlAddressEntryUserType.olExchangeDistributionListAddressEntry:
                        case OlAddressEntryUserType.olExchangeRemoteUserAddressEntry:
                            {
                                // Exchange entries prefer the user's primary SMTP address and use
                                // the distribution list's address when the entry is not a user.
                                var exchangeUser = addressEntry.GetExchangeUser();
                                if (exchangeUser != null)
                                {
                                    address = exchangeUser.PrimarySmtpAddress;
                                }
                                else
                                {
                                    var exchangeDist = addressEntry.GetExchangeDistributionList();
                                    if (exchangeDist != null)
                                    {
                                        address = exchangeDist.PrimarySmtpAddress;
                                    }
                                }
                            }
                            break;
                        case OlAddressEntryUserType.olSmtpAddressEntry:
                            {
                                address = addressEntry.Address;
                            }
                            break;
                        default:
                            address = GetStringProperty(addressEntry, PR_SMTP_ADDRESS);
                            break;
                    }

                    // An empty result falls back to the display name and records a warning, so the
                    // caller gets a name rather than nothing.
                    if (string.IsNullOrEmpty(address))
                    {
                        address = addressEntry.Name;

                        if (warnings != null)
                        {
                            warnings.Add("Email address returned empty for " + addressEntry.Name + ".");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are swallowed with a warning; the address keeps the value it was
                    // last given before the failure.
                    if (warnings != null)
                    {
                        warnings.Add($"Failed to retrieve email address for {addressEntry.Name} from email type {addressEntry.AddressEntryUserType}\r\n{ex.ToString()}");
                    }
                }
            }

            return address;
        }

        /// <summary>
        /// Recipients is a one-based COM collection, so the loop runs from 1 through Count. Only
        /// recipients whose Type matches the requested kind are resolved, and a null address is
        /// added as it is.
        /// </summary>
        public static List<string> GetAddressList(MailItem mailItem, OlMailRecipientType recipientType, List<string> warnings)
        {
            List<string> addressList = new List<string>();
            var emailRecipients = mailItem.Recipients;

            for (int i = 1; i <= emailRecipients.Count; i++)
            {
                using (var recipient = emailRecipients[i])
                {
                    if (recipient.Type == (int)recipientType)
                    {
                        using (var addressEntry = recipient.AddressEntry)
                        {
                            addressList.Add(GetSMTPAddress(addressEntry, warnings));
                        }
                    }
                }
            }

            return addressList;
        }

        /// <summary>
        /// Mail file names are capped at 100 characters, fall back to "Email Message", and always
        /// end in ".msg".
        /// </summary>
        public static string GetValidEmailFileName(string text)
        {
            return GetValidFileNameFromText(text, 100, "Email Message", ".msg");
        }

        /// <summary>
        /// Cleans the text into a file name and strips a trailing copy of the extension so it isn't
        /// doubled. It then cuts the stem to maxLength, re-adds the extension and places the result
        /// in a temp folder. For example, "Report.msg" with ".msg" becomes "Report", then
        /// "Report.msg" under the folder.
        /// </summary>
        public static string GetValidFileNameFromText(string text, int maxLength, string defaultName = "", string extension = null)
        {
            if (extension == null)
            {
                // When no extension is given, the text's own extension is kept; "msg" passed
                // without a dot becomes ".msg".
                extension = Path.GetExtension(text);
            }

            if (extension.Length > 0 && extension[0] != '.')
            {
                extension = "." + extension;
            }

            var file = text.ToFileName(defaultName: defaultName);

            if (!string.IsNullOrEmpty(extension) && extension.Length > 0)
            {
                if (file.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase))
                {
                    file = file.Substring(0, file.Length - extension.Length);
                }
            }

            // Only the stem is cut, so the extension survives; zero or a negative maxLength leaves
            // the name uncut.
            if (maxLength > 0)
            {
                if (file.Length > maxLength)
                {
                    file = file.Substring(0, maxLength);
                }
            }

            return GetTempFolderFileName(file + extension);
        }

        public static string GetTempFolderFileName(string fileName)
        {
            var path = TempFileManager.NewTempFolder();
            return Path.Combine(path, fileName);
        }

        /// <summary>
        /// Reads the attachment's content id property; IsInlineImage treats any non-empty id as an
        /// inline image.
        /// </summary>
        public static string GetCid(Attachment attachment)
        {
            return (string)attachment.PropertyAccessor.GetProperty(PR_ATTACH_CONTENT_ID);
        }

        public static bool IsInlineImage(Attachment attachment)
        {
            return !string.IsNullOrEmpty(GetCid(attachment));
        }
    }
}
