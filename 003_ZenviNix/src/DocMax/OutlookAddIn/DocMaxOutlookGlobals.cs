using ZenviNix.DocMax.OutlookAddIn.BCMaxConnectors;
using ZenviNix.DocMax.OutlookAddIn.DocMax;
using ZenviNix.DocMax.OutlookAddIn.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviNix.DocMax.OutlookAddIn
{
    /// <summary>
    /// Defines the DocMax Outlook global properties
    /// </summary>
    public sealed class DocMaxOutlookGlobals
    {
        private static readonly DocMaxOutlookGlobals _SingletonInstance;

        private IList<BCMaxDrive> _BCMaxDrives;
        private BCMaxDrive _CurrentBCMaxDrive;

        private IList<DocumentProfile> _DocumentProfiles;
        private DocumentProfile _CurrentDocumentProfile;

        static DocMaxOutlookGlobals()
        {
            _SingletonInstance = new DocMaxOutlookGlobals();
        }

        private DocMaxOutlookGlobals()
        {
            BCMaxConnector = new BCMaxDirectDatabaseConnector();
        }

        public static DocMaxOutlookGlobals Instance => _SingletonInstance;

        /// <summary>
        /// Gets the BCMax Connector.
        /// </summary>
        public IBCMaxConnector BCMaxConnector { get; }

        /// <summary>
        /// Gets or sets the BCMax Drive list.
        /// </summary>
        public IList<BCMaxDrive> BCMaxDrives
        {
            get
            {
                if (_BCMaxDrives == null)
                {
                    _BCMaxDrives = new List<BCMaxDrive>();
                }
                return _BCMaxDrives;
            }
            set
            {
                _BCMaxDrives = value;
                if (_BCMaxDrives == null || _BCMaxDrives.Count == 0)
                {
                    CurrentBCMaxDrive = null;
                }
                if (BCMaxDrivesUpdated != null)
                {
                    BCMaxDrivesUpdated(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating a BCMax Drive error has occurred.
        /// </summary>
        public bool BCMaxDriveError { get; private set; }

        /// <summary>
        /// Gets or sets the current BCMax Drive.
        /// </summary>
        public BCMaxDrive CurrentBCMaxDrive
        {
            get
            {
                return _CurrentBCMaxDrive;
            }
            set
            {
                _CurrentBCMaxDrive = value;
                if (value == null)
                {
                    Settings.Default.CurrentBCMaxDriveManagerReference = null;
                }
                else
                {
                    Settings.Default.CurrentBCMaxDriveManagerReference = value.ManagerReference;
                }
                Settings.Default.Save();

                if (CurrentBCMaxDriveUpdated != null)
                {
                    CurrentBCMaxDriveUpdated(this, EventArgs.Empty);
                }
                RefreshDocumentProfiles();
            }
        }

        /// <summary>
        /// Gets or sets the list of DocumentProfiles based on the current BCMax Drive.
        /// </summary>
        public IList<DocumentProfile> DocumentProfiles
        {
            get
            {
                if (_DocumentProfiles == null)
                {
                    _DocumentProfiles = new List<DocumentProfile>();
                }
                return _DocumentProfiles;
            }
            set
            {
                _DocumentProfiles = value;

                if (DocumentProfilesUpdated != null)
                {
                    DocumentProfilesUpdated(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating a DocumentProfile error has occurred.
        /// </summary>
        public bool DocumentProfileError { get; private set; }

        /// <summary>
        /// Gets or sets the current DocumentProfile.
        /// </summary>
        public DocumentProfile CurrentDocumentProfile
        {
            get
            {
                return _CurrentDocumentProfile;
            }
            set
            {
                _CurrentDocumentProfile = value;
                if (value == null)
                {
                    Settings.Default.CurrentDocumentProfileId = 0;
                }
                else
                {
                    Settings.Default.CurrentDocumentProfileId = value.Id;
                }
                Settings.Default.Save();

                if (CurrentDocumentProfileUpdated != null)
                {
                    CurrentDocumentProfileUpdated(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether documents can
        /// be added to BCMax.
        /// </summary>
        /// <remarks>
        /// This is a readonly property.
        /// </remarks>
        public bool CanAddDocument =>
            !BCMaxDriveError &&
            !DocumentProfileError &&
            BCMaxDrives.Any();

        /// <summary>
        /// Gets a value indicating whether email attachment options
        /// are set.
        /// </summary>
        public bool AnyAttachmentOptionsSet =>
            (Settings.Default.EmailAttachmentOptions & (EmailAttachmentOptions.IncludeAttachments | EmailAttachmentOptions.IncludeInlineAttachments)) > 0;

        /// <summary>
        /// Gets or sets the attachment option values.
        /// </summary>
        public EmailAttachmentOptions AttachmentOptions
        {
            get
            {
                return Settings.Default.EmailAttachmentOptions;
            }
            set
            {
                if (Settings.Default.EmailAttachmentOptions != value)
                {
                    Settings.Default.EmailAttachmentOptions = value;
                    Settings.Default.Save();

                    if (AddEmailOptionsUpdated != null)
                    {
                        AddEmailOptionsUpdated(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the DocMax Outlook AddIn global properties.
        /// </summary>
        public void Initialize()
        {
            RefreshBCMaxDrives();
        }

        /// <summary>
        /// Event raised when the BCMaxDrives Updated
        /// </summary>
        public event EventHandler BCMaxDrivesUpdated;

        /// <summary>
        /// Event raised when the CurrentBCMaxDrive is Updated
        /// </summary>
        public event EventHandler CurrentBCMaxDriveUpdated;

        /// <summary>
        /// Event raised when the DocumentProfiles Updated
        /// </summary>
        public event EventHandler DocumentProfilesUpdated;

        /// <summary>
        /// Event raised when the CurrentDocumentProfile is Updated
        /// </summary>
        public event EventHandler CurrentDocumentProfileUpdated;

        /// <summary>
        /// Event raised when the add email options are updated
        /// </summary>
        public event EventHandler AddEmailOptionsUpdated;

        /// <summary>
        /// Refreshes the BCMax Drives available.
        /// </summary>
        /// <remarks>
        /// This will retry the refresh procedure 3 times before throwing errors
        /// </remarks>
        public void RefreshBCMaxDrives()
        {
            List<Exception> exceptions = new List<Exception>();
            int maxCount = 3;

            for (int i = 1; i <= maxCount; i++)
            {
                try
                {
                    RefreshBCMaxDrivesInternal();
                }
                catch (Exception ex)
                {
                    ExceptionHandler.HandleException(ex, $"DocMaxOutlookGlobals initialisation attempt {i}");
                    exceptions.Add(ex);
                    continue;
                }
                return; //success
            }
            if (exceptions.Count == maxCount)
            {
                throw new AggregateException($"Failed to Get BCMax drives after {maxCount} attempts.", exceptions);
            }
        }

        /// <summary>
        /// Refreshes the BCMax Drives available.
        /// </summary>
        private void RefreshBCMaxDrivesInternal()
        {
            try
            {
                if (!BCMaxConnector.IsLoggedIn)
                {
                    return;
                }

                var list = BCMaxConnector.ListDrives();
                BCMaxDrives = list;

                BCMaxDriveError = list.Count == 0;
                if (!BCMaxDriveError && BCMaxDrives.Count > 0)
                {
                    if (BCMaxDrives.Count == 1 || Settings.Default.CurrentBCMaxDriveManagerReference == null)
                    {
                        CurrentBCMaxDrive = BCMaxDrives.First();
                    }
                    else if (BCMaxDrives.Count > 1)
                    {
                        SetCurrentBCMaxDriveByManagerReference(Settings.Default.CurrentBCMaxDriveManagerReference);
                    }
                }
            }
            catch
            {
                BCMaxDriveError = true;
                throw;
            }
        }

        /// <summary>
        /// Sets the current BCMax Drive by manager reference.
        /// </summary>
        /// <param name="managerReference"></param>
        public void SetCurrentBCMaxDriveByManagerReference(string managerReference)
        {
            CurrentBCMaxDrive = BCMaxDrives.FirstOrDefault(drive => drive.ManagerReference == managerReference);
        }

        /// <summary>
        /// Refreshes the document profiles.
        /// </summary>
        public void RefreshDocumentProfiles()
        {
            if (CurrentBCMaxDrive == null)
            {
                DocumentProfiles = new List<DocumentProfile>();
                return;
            }

            var documentProfiles = BCMaxConnector.GetDocumentProfiles(CurrentBCMaxDrive);
            DocumentProfiles = documentProfiles;
            DocumentProfileError = documentProfiles == null;

            //try set to the saved setting
            SetCurrentDocumentProfileById(Settings.Default.CurrentDocumentProfileId);
        }

        /// <summary>
        /// Set the current DocumenProfile by Id.
        /// </summary>
        /// <param name="documentProfileId"></param>
        public void SetCurrentDocumentProfileById(long documentProfileId)
        {
            CurrentDocumentProfile = DocumentProfiles.FirstOrDefault(profile => profile.Id == documentProfileId);
        }

        /// <summary>
        /// Toggles the email attachment option values based on
        /// the passed in flags.
        /// </summary>
        /// <param name="flags">
        /// The flags.
        /// </param>
        /// <remarks>
        /// This uses the toggle Xor operator to remove or set the bit flags
        /// </remarks>
        public void ToggleAttachmentOptionValue(EmailAttachmentOptions flags)
        {
            AttachmentOptions ^= flags;
        }
    }
}
