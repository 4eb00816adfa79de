/*
 * Sends Outlook emails, their attachments, or both to DocMax through the BCMax connector, and can
 * tag the source emails with a category. The public static entry points reduce an explorer,
 * inspector, mail item or attachment selection to a list. They then build a DocumentAdder whose
 * Run gets an id from PrepareEmail for the first email, builds a list of AddEmailsRequest objects
 * and submits them all under that id. Emails are saved as .msg and MHTML files in temp folders,
 * and embedded emails found among attachments get requests of their own. Temp folders collect in
 * one shared list that is released or deleted when processing ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ZenviNix.Core.IO;
using ZenviNix.Core.Logging;
using ZenviNix.DocMax.OutlookAddIn.DocMax;
using ZenviNix.DocMax.OutlookAddIn.Properties;
using ZenviNix.DocMax.OutlookAddIn.Wrappers;
using ZenviNix.FileFormat.Office;
using MailItemLoader = System.Func<string, ZenviNix.DocMax.OutlookAddIn.Wrappers.IMailItemWrapper>;

namespace ZenviNix.DocMax.OutlookAddIn
{
    /// <summary>
    /// Each instance serves a single Run. Request settings are captured in the constructor, so
    /// every request in a run carries the same options, drive and profile.
    /// </summary>
    public class DocumentAdder
    {
        private const string ATTACHMENT_ADDED_TO_DOCMAX_CATEGORY_NAME = "Attachment Added to DocMax";
        private const string EMAIL_ADDED_TO_DOCMAX_CATEGORY_NAME = "Email Added to DocMax";

        /// <summary>
        /// Category name that AddCategory applies to the source email when its attachments were
        /// sent.
        /// </summary>
        public static string AttachmentAddedToDocMaxCategoryName
        {
            get { return ATTACHMENT_ADDED_TO_DOCMAX_CATEGORY_NAME; }
        }

        /// <summary>
        /// Category name that AddCategory applies to emails that were themselves sent.
        /// </summary>
        public static string EmailAddedToDocMaxCategoryName
        {
            get { return EMAIL_ADDED_TO_DOCMAX_CATEGORY_NAME; }
        }

        /// <summary>
        /// Returns true when explorerWrapper is null, because nothing was attempted. Otherwise the
        /// selected mail items are materialised into a list, and the result tells whether the run
        /// finished without error.
        /// </summary>
        public static bool AddEmailsToDocMax(IExplorerWrapper explorerWrapper, bool additionalDetailsRequired,
            EmailAttachmentOptions attachmentOptions, bool addCategory, MailItemLoader loadMailItem)
        {
            Log.WriteTrace("Start: AddEmailsToDocMax from an explorer window. additionalDetailsRequired: {0}, addCategory: {1}",
                additionalDetailsRequired, addCategory);
            var result = true;
            if (explorerWrapper != null)
            {
                result = AddEmailsToDocMax(explorerWrapper.SelectedMailItems.ToList(), additionalDetailsRequired, attachmentOptions, addCategory, loadMailItem);
            }
            Log.WriteTrace("End: AddEmailsToDocMax from an explorer window.");
            return result;
        }

        /// <summary>
        /// Acts only when the inspector shows a mail item. A null inspector, or one showing another
        /// item type, returns true without sending anything.
        /// </summary>
        public static bool AddEmailToDocMax(IInspectorWrapper inspectorWrapper, bool additionalDetailsRequired,
            EmailAttachmentOptions attachmentOptions, bool addCategory, MailItemLoader loadMailItem)
        {
            Log.WriteTrace("Start: AddEmailToDocMax from an inspector. additionalDetailsRequired: {0}, addCategory: {1}",
                additionalDetailsRequired, addCategory);
            var result = true;
            if (inspectorWrapper != null && inspectorWrapper.IsInspectorForMailItem)
            {
                result = AddEmailsToDocMax(new List<IMailItemWrapper>{inspectorWrapper.MailItemWrapper},
                    additionalDetailsRequired, attachmentOptions, addCategory, loadMailItem);
            }
            Log.WriteTrace("End: AddEmailsToDocMax from an inspector.");
            return result;
        }

        /// <summary>
        /// Wraps the single item in a one-element list; a null item returns true.
        /// </summary>
        public static bool AddEmailToDocMax(IMailItemWrapper mailItem, bool additionalDetailsRequired,
            EmailAttachmentOptions attachmentOptions, bool addCategory, MailItemLoader loadMailItem)
        {
            Log.WriteTrace("Start: AddEmailToDocMax using a mail item. additionalDetailsRequired: {0}, addCategory: {1}",
                additionalDetailsRequired, addCategory);
            var result = true;
            if (mailItem != null)
            {
                result = AddEmailsToDocMax(new List<IMailItemWrapper> { mailItem },
                    additionalDetailsRequired, attachmentOptions, addCategory, loadMailItem);
            }
            Log.WriteTrace("End: AddEmailsToDocMax using a mail item.");
            return result;
        }

        /// <summary>
        /// The explorer wrapper is cast to IAttachmentSelector, so it must implement that interface
        /// or the cast throws. A null wrapper returns true.
        /// </summary>
        public static bool AddAttachmentsToDocMax(IExplorerWrapper explorerWrapper, bool additionalDetailsRequired,
            EmailAttachmentOptions attachmentOptions, bool addCategory, MailItemLoader loadMailItem)
        {
            Log.WriteTrace("Start: AddAttachmentsToDocMax from an explorer window. additionalDetailsRequired: {0}, addCategory: {1}",
                additionalDetailsRequired, addCategory);
            var result = true;
            if (explorerWrapper != null)
            {
                result = AddAttachmentsToDocMax((IAttachmentSelector)explorerWrapper, additionalDetailsRequired, attachmentOptions, addCategory, loadMailItem);
            }
            Log.WriteTrace("End: AddAttachmentsToDocMax from an explorer window.");
            return result;
        }

        public static bool AddAttachmentsToDocMax(IInspectorWrapper inspectorWrapper, bool additionalDetailsRequired,
            EmailAttachmentOptions attachmentOptions, bool addCategory, MailItemLoader loadMailItem)
        {
            Log.WriteTrace("Start: AddAttachmentsToDocMax from an inspector window. additionalDetailsRequired: {0}, addCategory: {1}",
                additionalDetailsRequired, addCategory);
            var result = true;
            if (inspectorWrapper != null)
            {
                result = AddAttachmentsToDocMax((IAttachmentSelector)inspectorWrapper, additionalDetailsRequired, attachmentOptions, addCategory, loadMailItem);
            }
            Log.WriteTrace("End: AddAttachmentsToDocMax from an inspector window.");
            return result;
        }

        /// <summary>
        /// Unlike the explorer and inspector overloads, this one has no null guard; the selection
        /// goes straight to AddAttachmentsToDocMaxInternal.
        /// </summary>
        public static bool AddAttachmentsToDocMax(IAttachmentSelectionWrapper attachmentSelectionWrapper, bool additionalDetailsRequired,
            EmailAttachmentOptions attachmentOptions, bool addCategory, MailItemLoader loadMailItem)
        {
            Log.WriteTrace("Start: AddAttachmentsToDocMax from attachment selection. additionalDetailsRequired: {0}, addCategory: {1}",
                additionalDetailsRequired, addCategory);
            var result = AddAttachmentsToDocMaxInternal(attachmentSelectionWrapper, additionalDetailsRequired, attachmentOptions, addCategory, loadMailItem);
            Log.WriteTrace("End: AddAttachmentsToDocMax from attachment selection.");
            return result;
        }

        /// <summary>
        /// An empty list returns true without creating an instance, so PrepareEmail is never
        /// called. Otherwise success is the inverse of the instance's _error after Run.
        /// </summary>
        private static bool AddEmailsToDocMax(List<IMailItemWrapper> mailItemWrapperList, bool additionalDetailsRequired,
            EmailAttachmentOptions attachmentOptions, bool addCategory, MailItemLoader loadMailItem)
        {
            var success = true;
            Log.WriteTrace("Requested to add {0} emails.", mailItemWrapperList.Count);
            if (mailItemWrapperList.Any())
            {
                var documentAdder = new DocumentAdder(additionalDetailsRequired, attachmentOptions, addCategory,
                    mailItemWrapperList, loadMailItem);
                documentAdder.Run();
                success = !documentAdder._error;
            }
            return success;
        }

        /// <summary>
        /// Takes the selector's current SelectedAttachments and hands them to the shared
        /// implementation.
        /// </summary>
        private static bool AddAttachmentsToDocMax(IAttachmentSelector attachmentSelector, bool additionalDetailsRequired,
            EmailAttachmentOptions attachmentOptions, bool addCategory, MailItemLoader loadMailItem)
        {
            return AddAttachmentsToDocMaxInternal(attachmentSelector.SelectedAttachments, additionalDetailsRequired, attachmentOptions, addCategory, loadMailItem);
        }

        /// <summary>
        /// Materialises the attachments once, so the count, the emptiness check and later
        /// processing all see the same items. An empty selection returns true without contacting
        /// DocMax.
        /// </summary>
        public static bool AddAttachmentsToDocMaxInternal(IAttachmentSelectionWrapper attachmentSelectionWrapper, bool additionalDetailsRequired,
            EmailAttachmentOptions attachmentOptions, bool addCategory, MailItemLoader loadMailItem)
        {
            var success = true;
            var attachmentWrapperList = attachmentSelectionWrapper.Attachments.ToList();
            Log.WriteTrace("Requested to add {0} attachments.", attachmentWrapperList.Count);
            if (attachmentWrapperList.Any())
            {
                var documentAdder = new DocumentAdder(additionalDetailsRequired, attachmentOptions, addCategory,
                    attachmentSelectionWrapper, attachmentWrapperList, loadMailItem);
                documentAdder.Run();
                success = !documentAdder._error;
            }
            return success;
        }

        /// <summary>
        /// Request-wide settings taken from the globals at construction. A missing document profile
        /// is sent as id 0.
        /// </summary>
        private readonly EmailRequestOptionFlags _RequestOptionFlags;
        private readonly string _RequestDriveManagerReference;
        private readonly long _RequestProfileId;

        /// <summary>
        /// Opens a saved .msg path as a mail item wrapper. It is used to reopen saved emails,
        /// embedded email attachments and the MHTML conversion copy.
        /// </summary>
        private readonly MailItemLoader _loadMailItem;

        private readonly List<IMailItemWrapper> _mailItemWrapperList;
        /// <summary>
        /// Set when the connector reports failure or Run catches an exception. It blocks category
        /// tagging, triggers temp cleanup in Run, and is read by the static entry points after Run.
        /// </summary>
        private bool _error;

        private readonly bool _addCategory;

        /// <summary>
        /// True for the attachment-selection constructor, which fills _attachmentSelectionWrapper
        /// and _attachmentWrapperList. False for the email-list constructor, which fills
        /// _mailItemWrapperList.
        /// </summary>
        private readonly bool _attachmentsOnly;
        private readonly IAttachmentSelectionWrapper _attachmentSelectionWrapper;
        private readonly List<IAttachmentWrapper> _attachmentWrapperList;

        private bool _processEmail;
        private bool _processAttachments;

        private bool _removeAttachments;

        /// <summary>
        /// Nesting depth of ProcessItem calls. Folders in _tempFolders are handled only when the
        /// depth returns to zero, so nested attachment and embedded-email processing share one
        /// cleanup at the outermost level.
        /// </summary>
        private int _processingDepth;
        /// <summary>
        /// Every temp folder created during the run. The list is never cleared, so each time the
        /// depth reaches zero, all folders gathered so far are passed to the callback again.
        /// </summary>
        private List<string> _tempFolders = new List<string>();

        /// <summary>
        /// Derives the processing switches from the translated flags. For example,
        /// AddEmail|AddAttachments without IncludeAttachmentsWithEmail sets _processEmail,
        /// _processAttachments and _removeAttachments all to true. The submitted .msg then loses
        /// its attachments, while they are sent as separate entries.
        /// </summary>
        private DocumentAdder(bool additionalDetailsRequired, EmailAttachmentOptions attachmentOptions,
            bool addCategory, MailItemLoader loadMailItem)
        {
            _RequestOptionFlags = TranslateOptions(additionalDetailsRequired, attachmentOptions);
            _RequestDriveManagerReference = DocMaxOutlookGlobals.Instance.CurrentBCMaxDrive.ManagerReference;
            _RequestProfileId = DocMaxOutlookGlobals.Instance.CurrentDocumentProfile?.Id ?? 0;

            _processEmail = _RequestOptionFlags.HasFlag(EmailRequestOptionFlags.AddEmail);
            _removeAttachments = !_RequestOptionFlags.HasFlag(EmailRequestOptionFlags.IncludeAttachmentsWithEmail);
            _processAttachments = _RequestOptionFlags.HasFlag(EmailRequestOptionFlags.AddAttachments);

            _addCategory = addCategory;

            _loadMailItem = loadMailItem;
        }

        private DocumentAdder(bool additionalDetailsRequired, EmailAttachmentOptions attachmentOptions,
            bool addCategory, List<IMailItemWrapper> mailItemWrapperList, MailItemLoader loadMailItem)
            : this(additionalDetailsRequired, attachmentOptions, addCategory, loadMailItem)
        {
            _mailItemWrapperList = mailItemWrapperList;
            _attachmentsOnly = false;
        }

        private DocumentAdder(bool additionalDetailsRequired, EmailAttachmentOptions attachmentOptions,
            bool addCategory, IAttachmentSelectionWrapper attachmentSelectionWrapper,
            List<IAttachmentWrapper> attachmentWrapperList, MailItemLoader loadMailItem)
            : this(additionalDetailsRequired, attachmentOptions, addCategory, loadMailItem)
        {
            _attachmentsOnly = true;
            _attachmentSelectionWrapper = attachmentSelectionWrapper;
            _attachmentWrapperList = attachmentWrapperList;
        }

        /// <summary>
        /// Any exception is logged and turned into _error instead of propagating; this includes the
        /// InvalidOperationException from SendRequests when neither emails nor attachments are
        /// selected. Categories are added only after a successful submission.
        /// </summary>
        private void Run()
        {
            try
            {
                // PrepareEmail always describes one email: the selection's source email in
                // attachments-only mode, otherwise the first email in the list, which callers
                // ensure is non-empty.
                var id = PrepareRequest(_attachmentsOnly ?
                    _attachmentSelectionWrapper.MailItemWrapper : _mailItemWrapperList.FirstOrDefault());
                SendRequests(id);
                if (!_error && _addCategory)
                {
                    AddCategory();
                }
            }
            catch (Exception ex)
            {
                _error = true;
                ExceptionHandler.HandleException(ex, "Error sending emails to DocMax");
            }
            // On failure the collected temp folders are deleted, except while a debugger is
            // attached, which leaves the files on disk.
            if (_error && !Debugger.IsAttached)
            {
                foreach (string folder in _tempFolders)
                {
                    TempFileManager.DeleteTempFolder(folder);
                }
            }
        }

        /// <summary>
        /// Builds a bare request holding only the email's metadata, with no options, drive or
        /// profile, and returns the id the connector issues for it. SendRequests later passes that
        /// id to AddPreparedEmailToDocMax along with the full request list.
        /// </summary>
        private int PrepareRequest(IMailItemWrapper mailItem)
        {
            var emailFileAddInfo = new EmailFileAddInfo { IsMailItem = true };
            emailFileAddInfo.EmailInfo = EmailAddInfoFromMailItem(mailItem);

            var request = new AddEmailsRequest {FilesToAdd = new List<EmailFileAddInfo>()};
            request.FilesToAdd.Add(emailFileAddInfo);
            var id = DocMaxOutlookGlobals.Instance.BCMaxConnector.PrepareEmail(request);
            return id;
        }

        /// <summary>
        /// Builds the complete request list, then submits it in one call. When emails are
        /// processed, each email gets its own request. When only attachments are processed, each
        /// email gets a request holding just its attachments. Embedded emails append further
        /// requests to the same list while they are processed.
        /// </summary>
        private void SendRequests(int id)
        {
            var requests = new List<AddEmailsRequest>();

            // Attachments-only mode ignores the email and attachment switches and always sends the
            // selected attachments in a single request.
            if (_attachmentsOnly)
            {
                var request = CreateRequest();
                requests.Add(request);
                ProcessAttachments(
                    requests,
                    request,
                    _attachmentSelectionWrapper.MailItemWrapper,
                    _attachmentWrapperList);
            }
            else if (_processEmail || _processAttachments)
            {
                foreach (var mailItem in _mailItemWrapperList)
                {
                    if (_processEmail)
                    {
                        ProcessMailItem(requests, mailItem, null, _removeAttachments);
                    }
                    else if (_processAttachments)
                    {
                        var request = CreateRequest();
                        requests.Add(request);
                        ProcessAttachments(requests, request, mailItem, mailItem.Attachments);
                    }
                }
            }
            else
            {
                // Reached when the options include neither AddEmail nor AddAttachments; Run
                // catches this and reports failure.
                throw new InvalidOperationException(
                    "Either the email or its attachments must be processed.");
            }
            // A false result from the connector marks the run failed, which skips category tagging
            // and triggers temp-folder deletion in Run.
            _error = !DocMaxOutlookGlobals.Instance.BCMaxConnector
                .AddPreparedEmailToDocMax(id, requests);
        }

        /// <summary>
        /// Categories follow the user settings, and one email can receive both the email and the
        /// attachment category. In list mode, emails without attachments never receive the
        /// attachment category.
        /// </summary>
        private void AddCategory()
        {
            var addCategoryToEmailIfAdded = Settings.Default.AddCategoryToEmailsAdded;
            var addCategoryToEmailForAttachmentIfAdded = Settings.Default.AddCategoryToEmailsForAttachmentsAdded;
            if (_attachmentsOnly)
            {
                if (addCategoryToEmailForAttachmentIfAdded && _processAttachments)
                {
                    AddCategoryToMailItem(_attachmentSelectionWrapper.MailItemWrapper, AttachmentAddedToDocMaxCategoryName);
                }
            }
            else
            {
                foreach (var mailItem in _mailItemWrapperList)
                {
                    var hasAttachments = mailItem.Attachments.Any();
                    if (addCategoryToEmailIfAdded && _processEmail)
                    {
                        AddCategoryToMailItem(mailItem, EmailAddedToDocMaxCategoryName);
                    }
                    if (addCategoryToEmailForAttachmentIfAdded && _processAttachments && hasAttachments)
                    {
                        AddCategoryToMailItem(mailItem, AttachmentAddedToDocMaxCategoryName);
                    }
                }
            }
        }

        /// <summary>
        /// Tags and saves the real Outlook item only when it can be saved; otherwise it logs the
        /// subject and folder. Failures are logged as warnings and swallowed, so a category problem
        /// never marks the run as failed.
        /// </summary>
        private static void AddCategoryToMailItem(IMailItemWrapper mailItemWrapper, string categoryName)
        {
            Log.WriteTrace("Adding category ({0}) to email.", categoryName);
            try
            {
                if (mailItemWrapper.CanSave())
                {

                    mailItemWrapper.AddCategory(categoryName);
                    mailItemWrapper.Save();
                }
                else
                {
                    Log.WriteInfo("User does not have permission to add a category." +
                        "{0}Email subject: {1}{0}Folder{2}.",
                        Environment.NewLine, mailItemWrapper.Subject, mailItemWrapper.OutlookFolderFullFolderPath);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.HandleException(LogLevel.Warning, ex, "Could not add category.");
            }
        }

        /// <summary>
        /// Each request starts with an empty FilesToAdd list plus the run-wide options, drive
        /// reference and profile id.
        /// </summary>
        private AddEmailsRequest CreateRequest()
        {
            return new AddEmailsRequest
            {
                Options = _RequestOptionFlags,
                DestinationBCMaxDriveManagerReference = _RequestDriveManagerReference,
                DocumentProfileId = _RequestProfileId,
                FilesToAdd = new List<EmailFileAddInfo>()
            };
        }

        /// <summary>
        /// The recipient collections are materialised with ToList, so the info object holds plain
        /// lists.
        /// </summary>
        private EmailAddInfo EmailAddInfoFromMailItem(IMailItemWrapper mailItem)
        {
            return new EmailAddInfo
            {
                Subject = mailItem.Subject,
                Sender = mailItem.SenderSmtpAddress,
                Recipients = mailItem.RecipientSmtpAddresses.ToList(),
                RecipientsCC = mailItem.CCSmtpAddresses.ToList(),
                RecipientsBCC = mailItem.BccSmtpAddresses.ToList(),
                SentDateTime = mailItem.SentDateTime,
            };
        }

        /// <summary>
        /// Runs processFunc while tracking the nesting depth. On success the callback stays
        /// DeregisterForDelete. If processFunc throws and no debugger is attached, the callback
        /// becomes DeleteTempFolder before the exception is rethrown. Only the call that brings the
        /// depth back to zero applies the callback, to every folder in _tempFolders. Example:
        /// ProcessAttachments (depth 1) calls ProcessAttachment (depth 2), which for an embedded
        /// email reaches ProcessMailItem and another ProcessAttachments (depth 3). Folders from all
        /// three levels are handled together when the first call exits.
        /// </summary>
        private T ProcessItem<T>(Func<T> processFunc)
        {
            var callback = (Action<string>)TempFileManager.DeregisterForDelete;
            try
            {
                _processingDepth++;
                return processFunc();
            }
            catch
            {
                if (!Debugger.IsAttached)
                {
                    callback = TempFileManager.DeleteTempFolder;
                }
                throw;
            }
            finally
            {
                _processingDepth--;
                if (_processingDepth == 0)
                {
                    foreach (var tempFolder in _tempFolders)
                    {
                        callback(tempFolder);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a new request for the email before its attachments are processed, so requests for
        /// emails embedded in it come after it in the list. When fileName is null, the live item is
        /// saved to a temp .msg named from its subject. When fileName is given, it is an
        /// embedded-email attachment that is already on disk.
        /// </summary>
        private void ProcessMailItem(List<AddEmailsRequest> requests, IMailItemWrapper mailItem, string fileName = null,
            bool removeAttachments = false)
        {
            var request = CreateRequest();
            requests.Add(request);

            var emailFileAddInfo = new EmailFileAddInfo { IsMailItem = true };
            emailFileAddInfo.EmailInfo = EmailAddInfoFromMailItem(mailItem);

            //clear any previous entries and add the email that we've built
            request.FilesToAdd.Clear();
            request.FilesToAdd.Add(emailFileAddInfo);

            if (fileName == null)
            {
                fileName = EmailDetailUtils.GetValidEmailFileName(mailItem.Subject);
                _tempFolders.Add(Path.GetDirectoryName(fileName));

                mailItem.SaveAs(fileName);
            }

            //the file version of the email, pass it up to the server.
            emailFileAddInfo.FileName = fileName;
            emailFileAddInfo.Attachments = new List<EmailFileAddInfo>();

            // Produces the MHTML version from the saved .msg, in a separate temp folder.
            emailFileAddInfo.MhtmlFileName = ConvertEmailToMhtml(fileName);

            emailFileAddInfo.EmailBodyInfo = new EmailAddBodyInfo
            {
                Body = mailItem.Body,
                BodyHtml = mailItem.BodyHtml
            };
            // FullText carries the plain-text body, the same value as Body.
            emailFileAddInfo.FullText = mailItem.Body;

            // This email's attachments go into its own Attachments list, not into the request's
            // FilesToAdd, and are tagged with this email's info. Embedded emails are left out here
            // because ProcessAttachment gives them requests of their own.
            if (_processAttachments)
            {
                emailFileAddInfo.Attachments.AddRange(
                    ProcessAttachments(requests, emailFileAddInfo.EmailInfo, mailItem.Attachments));
            }

            //if told to, delete the attachments from the version of the item we are submitting to DocMax,
            //do not delete the attachments in the actual inbox.
            if (removeAttachments)
            {
                // Runs after the MHTML conversion and after the attachments were extracted from
                // the item, so only the saved .msg loses them. Embedded emails use the default
                // false and keep their attachments.
                using (var submittedMailItem = this._loadMailItem(fileName))
                {
                    foreach (var attachment in submittedMailItem.Attachments)
                    {
                        attachment.Delete();
                    }
                    submittedMailItem.Save();
                }
            }
        }

        /// <summary>
        /// Adds one email's attachments to an existing request, tagged with that email's info. With
        /// no attachments nothing is added, but the caller has already put the request in the list,
        /// so it is submitted with an empty FilesToAdd.
        /// </summary>
        private void ProcessAttachments(List<AddEmailsRequest> requests, AddEmailsRequest addEmailsRequest,
            IMailItemWrapper mailItemWrapper, IEnumerable<IAttachmentWrapper> attachments)
        {
            if (attachments.Any())
            {
                var emailInfo = EmailAddInfoFromMailItem(mailItemWrapper);
                var emailFileAddInfoList = this.ProcessAttachments(requests, emailInfo, attachments);
                addEmailsRequest.FilesToAdd.AddRange(emailFileAddInfoList);
            }
        }

        /// <summary>
        /// ToList runs inside ProcessItem, so every lazy ProcessAttachment call happens while the
        /// depth is raised. Without it, the Select would run after the depth fell back to zero, and
        /// cleanup would fire before the attachments were saved. Null results mark embedded emails
        /// that were sent as separate requests, and are dropped.
        /// </summary>
        private IEnumerable<EmailFileAddInfo> ProcessAttachments(List<AddEmailsRequest> requests,
            EmailAddInfo emailInfo, IEnumerable<IAttachmentWrapper> attachments)
        {
            return this.ProcessItem(() => attachments
                .Select(a => ProcessAttachment(requests, emailInfo, a))
                .Where(n => n != null)
                .ToList());
        }

        /// <summary>
        /// Saves the attachment into its own temp folder. A non-email attachment becomes a file
        /// entry tagged with the parent email's info. An embedded email is reopened from the saved
        /// file and returns null. It becomes a full email request in attachments-only mode or when
        /// emails are processed. Otherwise, it becomes a request holding just its attachments, or
        /// is skipped if it has none.
        /// </summary>
        private EmailFileAddInfo ProcessAttachment(List<AddEmailsRequest> requests, EmailAddInfo emailInfo, IAttachmentWrapper attachment)
        {
            return this.ProcessItem(() =>
            {
                var fileName = EmailDetailUtils.GetTempFolderFileName(attachment.FileName);
                _tempFolders.Add(Path.GetDirectoryName(fileName));

                attachment.SaveAsFile(fileName);

                EmailFileAddInfo result = null;

                // Example with emails and attachments both processed: email A holds report.pdf and
                // an embedded B.msg that holds data.xlsx. The request list becomes [A, B]; A's
                // Attachments hold report.pdf, and B's hold data.xlsx.
                if (attachment.IsMailItem)
                {
                    using (var mailItem = this._loadMailItem(fileName))
                    {
                        if (this._attachmentsOnly || this._processEmail)
                        {
                            ProcessMailItem(requests, mailItem, fileName);
                        }
                        else if (this._processAttachments && mailItem.Attachments.Any())
                        {
                            var request = CreateRequest();
                            requests.Add(request);
                            ProcessAttachments(requests, request, mailItem, mailItem.Attachments);
                        }
                    }
                }
                else
                {
                    result = new EmailFileAddInfo {EmailInfo = emailInfo, FileName = fileName};
                }
                return result;
            });
        }

        /// <summary>
        /// Returns the MHTML path inside a new temp folder. The .msg copy is deleted in the finally
        /// block even if conversion throws, while the MHTML file stays for upload.
        /// </summary>
        private string ConvertEmailToMhtml(string mailItemFileName)
        {
            var tempFolder = TempFileManager.NewTempFolder();

            var mailItemFileCopy = Path.Combine(tempFolder, "MailItemFileCopy.msg");
            var preConvertedMhtmlFile = Path.Combine(tempFolder, "PreConvertedMhtml.mhtml");

            try
            {
                // The folder is recorded before the copy, so it is tracked even if copying or
                // conversion throws.
                _tempFolders.Add(tempFolder);

                //CreateItemFromTemplate locks up the msg source file.  Make a copy first then open it as a template.
                File.Copy(mailItemFileName, mailItemFileCopy);

                //clear categories so that no categories are added to the temp email copy we create
                using (var convertItem = this._loadMailItem(mailItemFileCopy))
                {
                    //setting an empty category string avoids save errors on emails with old categories.
                    convertItem.Categories = String.Empty;
                    // Custom properties are cleared on the copy only; the source .msg stays
                    // unchanged.
                    convertItem.ClearCustomProperties();
                    convertItem.SaveAs(preConvertedMhtmlFile, NetOffice.OutlookApi.Enums.OlSaveAsType.olMHTML);
                    ZenviNix.FileFormat.Office.MhtmlUtils.RepairFile(preConvertedMhtmlFile);
                }
            }
            finally
            {
                //get rid of the msg copy we made
                TempFileManager.DeleteTempFile(mailItemFileCopy);
            }

            return preConvertedMhtmlFile;
        }

        /// <summary>
        /// Maps each EmailAttachmentOptions flag to the matching request flag, one by one. Example:
        /// true with AddEmail|IncludeAttachmentsWithEmail yields
        /// AdditionalDetailsRequired|AddEmail|IncludeAttachmentsWithEmail, while false with no
        /// options yields None.
        /// </summary>
        private static EmailRequestOptionFlags TranslateOptions(bool additionalDetailsRequired,
            EmailAttachmentOptions attachmentOptions)
        {
            var requestOptionFlags = EmailRequestOptionFlags.None;
            if (additionalDetailsRequired)
            {
                requestOptionFlags |= EmailRequestOptionFlags.AdditionalDetailsRequired;
            }
            if (attachmentOptions.HasFlag(EmailAttachmentOptions.AddEmail))
            {
                requestOptionFlags |= EmailRequestOptionFlags.AddEmail;
            }
            if (attachmentOptions.HasFlag(EmailAttachmentOptions.IncludeAttachmentsWithEmail))
            {
                requestOptionFlags |= EmailRequestOptionFlags.IncludeAttachmentsWithEmail;
            }
            if (attachmentOptions.HasFlag(EmailAttachmentOptions.AddAttachments))
            {
                requestOptionFlags |= EmailRequestOptionFlags.AddAttachments;
            }

            return requestOptionFlags;
        }
    }
}
