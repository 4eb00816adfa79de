#pragma warning disable 1591

using System;

namespace ZenviNix.DocMax.OutlookAddIn.Properties {
    /// <summary>
    /// Strongly-typed and grouped access to a serializable object.
    /// </summary>
    public class Settings
    {
        private static object _DefaultInstanceLockObject = new object();
        private static Settings _DefaultInstance;

        private string _CurrentBCMaxDriveManagerReference;
        private long _CurrentDocumentProfileId;
        private SendEmailAddOption _SendEmailAddOption;
        private bool _AddCategoryToEmailsAdded;
        private bool _AddCategoryToEmailsForAttachmentsAdded;
        private EmailAttachmentOptions _EmailAttachmentOptions;
        private int _ClassicToolBarLeft;
        private int _ClassicToolBarTop;
        private NetOffice.OfficeApi.Enums.MsoBarPosition _ClassicToolBarPosition = NetOffice.OfficeApi.Enums.MsoBarPosition.msoBarTop;
        private int _ClassicToolBarRowIndex = -1;
        private bool _ClassicToolBarVisible = true;

        private Settings()
        {
            SendEmailAddOption = SendEmailAddOption.DoNotAdd;
            AddCategoryToEmailsAdded = false;
            AddCategoryToEmailsForAttachmentsAdded = false;
            EmailAttachmentOptions = EmailAttachmentOptions.AddEmail;
        }

        public static Settings Default
        {
            get
            {
                if (_DefaultInstance == null)
                    lock (_DefaultInstanceLockObject)
                        if (_DefaultInstance == null)
                        {
                            try
                            {
                                using (var readStream = Core.IO.FileSystem.OpenStreamReader(SettingsPath))
                                {
                                    var serializer =
                                        new System.Xml.Serialization.XmlSerializer(typeof(Settings));

                                    _DefaultInstance = (Settings)serializer.Deserialize(readStream);
                                }
                            }
                            catch
                            {
                                _DefaultInstance = new Settings();
                            }
                        }

                return _DefaultInstance;
            }
        }

        public static string SettingsPath
        {
            get
            {
                var path = System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZenviNix");

                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }

                path = System.IO.Path.Combine(path, "DocMax.OutlookAddin.Settings.xml");

                return path;
            }
        }

        [System.Xml.Serialization.XmlElement()]
        public string CurrentBCMaxDriveManagerReference
        {
            get
            {
                return _CurrentBCMaxDriveManagerReference;
            }
            set
            {
                _CurrentBCMaxDriveManagerReference = value;
            }
        }

        [System.Xml.Serialization.XmlElement()]
        public long CurrentDocumentProfileId
        {
            get
            {
                return _CurrentDocumentProfileId;
            }
            set
            {
                _CurrentDocumentProfileId = value;
            }
        }

        [System.Xml.Serialization.XmlElement()]
        public SendEmailAddOption SendEmailAddOption
        {
            get
            {
                return _SendEmailAddOption;
            }
            set
            {
                _SendEmailAddOption = value;
            }
        }

        [System.Xml.Serialization.XmlElement()]
        public bool AddCategoryToEmailsAdded
        {
            get
            {
                return _AddCategoryToEmailsAdded;
            }
            set
            {
                _AddCategoryToEmailsAdded = value;
            }
        }

        [System.Xml.Serialization.XmlElement()]
        public bool AddCategoryToEmailsForAttachmentsAdded
        {
            get
            {
                return _AddCategoryToEmailsForAttachmentsAdded;
            }
            set
            {
                _AddCategoryToEmailsForAttachmentsAdded = value;
            }
        }

        [System.Xml.Serialization.XmlElement()]
        public EmailAttachmentOptions EmailAttachmentOptions
        {
            get
            {
                return _EmailAttachmentOptions;
            }
            set
            {
                _EmailAttachmentOptions = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public bool AddCategory
        {
            get
            {
                return this.AddCategoryToEmailsAdded || this.AddCategoryToEmailsForAttachmentsAdded;
            }
        }

        [System.Xml.Serialization.XmlElement()]
        public NetOffice.OfficeApi.Enums.MsoBarPosition ClassicToolBarPosition
        {
            get
            {
                return _ClassicToolBarPosition;
            }
            set
            {
                _ClassicToolBarPosition = value;
            }
        }

        [System.Xml.Serialization.XmlElement()]
        public int ClassicToolBarLeft
        {
            get
            {
                return _ClassicToolBarLeft;
            }
            set
            {
                _ClassicToolBarLeft = value;
            }
        }

        [System.Xml.Serialization.XmlElement()]
        public int ClassicToolBarTop
        {
            get
            {
                return _ClassicToolBarTop;
            }
            set
            {
                _ClassicToolBarTop = value;
            }
        }
        [System.Xml.Serialization.XmlElement()]
        public int ClassicToolBarRowIndex
        {
            get {
                return _ClassicToolBarRowIndex;
            }
            set
            {
                _ClassicToolBarRowIndex = value;
            }
        }
        [System.Xml.Serialization.XmlElement()]
        public bool ClassicToolBarVisible
        {
            get {
                return _ClassicToolBarVisible;
            }
            set
            {
                _ClassicToolBarVisible = value;
            }
        }

        [System.Xml.Serialization.XmlElement()]
        public bool UseProfileAlways
        {
            get;
            set;
        }

        public void Save()
        {
            using (var memoryStream = new System.IO.MemoryStream())
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Settings));

                serializer.Serialize(memoryStream, this);
                try
                {
                    Core.IO.FileSystem.WriteAllBytes(SettingsPath, 
                        memoryStream.ToArray());
                }
                catch
                {

                }
            }
        }
    }
}

#pragma warning restore 1591
