// Stand-in for NetOffice's Outlook API (NetOffice.OutlookApi, its enums and the COMAddin base).
// Outlook does not exist on Linux: the stand-in keeps a mailbox in memory (folders, mail items,
// attachments, categories, user properties, explorers, inspectors, selection) and raises Outlook's
// events when a host changes it. Mail files are written and read as MIME through MimeKit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MimeKit;
using NetOffice.OfficeApi;
using NetOffice.OutlookApi.Enums;

namespace NetOffice.OutlookApi.Enums
{
    public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6 }
    public enum OlSaveAsType { olTXT = 0, olRTF = 1, olMSG = 3, olHTML = 5, olMSGUnicode = 9, olMHTML = 10 }
    public enum OlMailRecipientType { olOriginator = 0, olTo = 1, olCC = 2, olBCC = 3 }
    public enum OlAttachmentType { olByValue = 1, olByReference = 4, olEmbeddeditem = 5, olOLE = 6 }
    public enum OlCategoryColor { olCategoryColorNone = 0, olCategoryColorDarkTeal = 21 }
    public enum OlUserPropertyType { olText = 1, olCombination = 19 }
    public enum OlAddressEntryUserType
    {
        olExchangeUserAddressEntry = 0, olExchangeDistributionListAddressEntry = 1, olOutlookContactAddressEntry = 10,
        olExchangeRemoteUserAddressEntry = 5, olSmtpAddressEntry = 30
    }
}

namespace NetOffice.OutlookApi
{
    public delegate void Application_ItemSendEventHandler(COMObject item, ref bool cancel);
    public delegate void Items_ItemAddEventHandler(COMObject item);
    public delegate void Explorers_NewExplorerEventHandler(_Explorer explorer);
    public delegate void Explorer_CloseEventHandler();
    public delegate void Explorer_SelectionChangeEventHandler();
    public delegate void Explorer_InlineResponseEventHandler(COMObject item);
    public delegate void Inspectors_NewInspectorEventHandler(_Inspector inspector);

    public class _Application : COMObject
    {
        public _Application() { }
        public _Application(COMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        /// <summary>Outlook's version, such as "16.0.0.0"; "12.0.0.0" is Outlook 2007.</summary>
        public string Version { get => Get<string>() ?? "16.0.0.0"; set => Set(value); }
        public NameSpace Session => Lazy(() => new NameSpace(this));
        public Explorers Explorers => Lazy(() => new Explorers(this));
        public Inspectors Inspectors => Lazy(() => new Inspectors(this));
        /// <summary>
        /// The type argument is ignored; Outlook accepts only "MAPI".
        /// </summary>
        public NameSpace GetNamespace(string type) => Session;

        public event Application_ItemSendEventHandler ItemSendEvent { add => On(value, "ItemSend"); remove => Off(value, "ItemSend"); }

        internal bool RaiseItemSend(MailItem item)
        {
            bool cancel = false;
            Get<Application_ItemSendEventHandler>("ItemSend")?.Invoke(item, ref cancel);
            return cancel;
        }

        /// <summary>
        /// itemType is ignored and a MailItem always comes back, unlike Outlook, which makes
        /// contacts, appointments and other items by type.
        /// </summary>
        public object CreateItem(int itemType) => new MailItem(this);
    }

    public class Application : _Application
    {
        public Application() { }
        public Application(COMObject parentObject, object comProxy) : base(parentObject, comProxy) { }
    }

    public class _NameSpace : COMObject
    {
        internal _NameSpace(_Application application) { Set(application, "Application"); }
        public _NameSpace(COMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        public _Application Application => Get<_Application>();
        public Categories Categories => Lazy(() => new Categories());
        public string CurrentUserAddress { get => Get<string>() ?? "user@example.org"; set => Set(value); }

        /// <summary>
        /// Folders other than Sent Items and Inbox are named after the enum member, such as
        /// "olFolderDeletedItems", not after the store's display name.
        /// </summary>
        public MAPIFolder GetDefaultFolder(OlDefaultFolders folderType) =>
            Lazy(() => new Folder(this, folderType == OlDefaultFolders.olFolderSentMail ? "Sent Items" : folderType == OlDefaultFolders.olFolderInbox ? "Inbox" : folderType.ToString()), "Folder" + folderType);

        /// <summary>Reads a mail file that SaveAs wrote into a new item outside any folder.</summary>
        public object OpenSharedItem(string path)
        {
            // Only MIME files as SaveAs writes them can be read here; Outlook's binary .msg files
            // are not parsed, unlike in Outlook.
            if (!File.Exists(path)) throw new FileNotFoundException("Cannot open file: " + path, path);
            var item = new MailItem(Application);
            item.Load(MimeMessage.Load(path));
            item.Set(path, "FilePath");
            return item;
        }

        public Recipient CreateRecipient(string address) => new Recipient(address, OlMailRecipientType.olTo);
    }

    public class NameSpace : _NameSpace
    {
        internal NameSpace(_Application application) : base(application) { }
        public NameSpace(COMObject parentObject, object comProxy) : base(parentObject, comProxy) { }
    }

    public class MAPIFolder : COMObject
    {
        internal MAPIFolder(_NameSpace session, string name)
        {
            Set(session, "Session");
            Set(name, "Name");
        }
        public MAPIFolder(COMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        public _NameSpace Session => Get<_NameSpace>();
        public string Name => Get<string>();
        public string FullFolderPath => "\\\\" + Session.CurrentUserAddress + "\\" + Name;
        public string FolderPath => FullFolderPath;
        public string StoreID => "Store:" + Session.CurrentUserAddress;
        public _Items Items => Lazy(() => new Items(this));
    }

    public class Folder : MAPIFolder
    {
        internal Folder(_NameSpace session, string name) : base(session, name) { }
        public Folder(COMObject parentObject, object comProxy) : base(parentObject, comProxy) { }
    }

    public class _Items : COMObject
    {
        internal _Items(MAPIFolder folder) { Set(folder, "Folder"); Set(new List<MailItem>(), "List"); }
        public _Items(COMObject replacedObject) : base(replacedObject) { }

        internal List<MailItem> List => Get<List<MailItem>>();
        public int Count => List.Count;
        public object this[int index] => List[index - 1];

        /// <summary>Puts the item in this folder and raises ItemAdd.</summary>
        public void Add(MailItem item)
        {
            // Takes an existing item and files it here, unlike Outlook's Items.Add, which creates
            // a new item of a given type.
            item.Set(Get<MAPIFolder>("Folder"), "Parent");
            item.State.Remove("FilePath");
            List.Add(item);
            Get<Items_ItemAddEventHandler>("ItemAdd")?.Invoke(item);
        }

        public event Items_ItemAddEventHandler ItemAddEvent { add => On(value, "ItemAdd"); remove => Off(value, "ItemAdd"); }
    }

    public class Items : _Items
    {
        internal Items(MAPIFolder folder) : base(folder) { }
        public Items(COMObject replacedObject) : base(replacedObject) { }
    }

    public class MailItem : COMObject
    {
        public MailItem(COMObject replacedObject) : base(replacedObject)
        {
            if (replacedObject is _Application application)
            {
                State = new Dictionary<string, object> { ["Application"] = application };
                // A new item gets an EntryID at once, unlike Outlook, where an unsaved item has an
                // empty EntryID until it is saved.
                Set(Guid.NewGuid().ToString("N").ToUpperInvariant(), "EntryID");
                Set(Guid.NewGuid().ToString("N").ToUpperInvariant(), "ConversationIndex");
            }
        }

        public _Application Application => Get<_Application>();
        public object Parent => Get<object>();
        public string EntryID => Get<string>();
        public string ConversationIndex => Get<string>();
        public string Subject { get => Get<string>() ?? ""; set => Set(value); }
        public string Body { get => Get<string>() ?? ""; set => Set(value); }
        public string HTMLBody { get => Get<string>() ?? ""; set => Set(value); }
        /// <summary>
        /// ASCII encoding turns every non-ASCII character into '?', and only Body feeds this RTF,
        /// so HTMLBody formatting is lost.
        /// </summary>
        public object RTFBody => System.Text.Encoding.ASCII.GetBytes("{\\rtf1 " + Body.Replace("\\", "\\\\").Replace("{", "\\{").Replace("}", "\\}").Replace("\n", "\\par ") + "}");
        public string Categories { get => Get<string>() ?? ""; set => Set(value); }
        public bool Sent { get => Get<bool>(); set => Set(value); }
        public DateTime SentOn { get => Get<DateTime?>() ?? new DateTime(4501, 1, 1); set => Set(value); }
        public DateTime ReceivedTime { get => Get<DateTime?>() ?? new DateTime(4501, 1, 1); set => Set(value); }
        public string SenderEmailAddress { get => Get<string>() ?? ""; set => Set(value); }
        public string SenderEmailType => "SMTP";
        public AddressEntry Sender => new AddressEntry(SenderEmailAddress);
        public Recipients Recipients => Lazy(() => new Recipients());
        public Attachments Attachments => Lazy(() => new Attachments(this));
        public UserProperties UserProperties => Lazy(() => new UserProperties());
        /// <summary>
        /// Only these three schema names are known, and any other throws, where an Outlook item
        /// answers many more MAPI properties.
        /// </summary>
        public PropertyAccessor PropertyAccessor => Lazy(() => new PropertyAccessor(new Dictionary<string, object>
        {
            ["http://schemas.microsoft.com/mapi/proptag/0x0FF40003"] = 1,
            ["http://schemas.microsoft.com/mapi/proptag/0x1035001E"] = "<" + EntryID + "@example.org>",
            ["http://schemas.microsoft.com/mapi/proptag/0x007D001E"] = ""
        }));

        /// <summary>Saves an item opened from a file back to that file.</summary>
        public void Save()
        {
            // An item not opened from a file is not saved anywhere, unlike Outlook, where Save
            // stores a new item in Drafts.
            var path = Get<string>("FilePath");
            if (path != null) ToMime().WriteTo(path);
        }

        /// <summary>Writes the mail as a MIME file; olMSG, olMHTML and the other formats all get the whole message.</summary>
        public void SaveAs(string path, object type = null) => ToMime().WriteTo(path);

        /// <summary>Sends the mail: raises ItemSend and, unless cancelled, files it in Sent Items.</summary>
        public void Send()
        {
            if (Application.RaiseItemSend(this)) return;
            Sent = true;
            SentOn = DateTime.Now;
            // The item goes straight to Sent Items with SentOn set to now, without Outlook's stay
            // in the Outbox or any transport.
            Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail).Items.Add(this);
        }

        /// <summary>Opens the item in an inspector, which raises NewInspector.</summary>
        public Inspector Display() => Application.Inspectors.Open(this);

        internal MimeMessage ToMime()
        {
            var message = new MimeMessage { Subject = Subject };
            if (SenderEmailAddress != "") message.From.Add(MailboxAddress.Parse(SenderEmailAddress));
            foreach (var recipient in Recipients.List)
            {
                var list = recipient.Type == (int)OlMailRecipientType.olCC ? message.Cc : recipient.Type == (int)OlMailRecipientType.olBCC ? message.Bcc : message.To;
                list.Add(MailboxAddress.Parse(recipient.Address));
            }
            if (SentOn.Year < 4501) message.Date = SentOn;
            if (Categories != "") message.Headers.Add("Keywords", Categories);
            foreach (var property in UserProperties.List) message.Headers.Add("X-User-Property", property.Name + "=" + property.Value);
            var body = new BodyBuilder { TextBody = Body, HtmlBody = HTMLBody == "" ? null : HTMLBody };
            foreach (var attachment in Attachments.List)
            {
                var part = body.Attachments.Add(attachment.FileName, attachment.Content);
                if (attachment.ContentId != null) part.ContentId = attachment.ContentId;
            }
            message.Body = body.ToMessageBody();
            return message;
        }

        internal void Load(MimeMessage message)
        {
            Subject = message.Subject ?? "";
            SenderEmailAddress = message.From.Mailboxes.FirstOrDefault()?.Address ?? "";
            foreach (var address in message.To.Mailboxes) Recipients.Add(address.Address);
            foreach (var address in message.Cc.Mailboxes) Recipients.Add(address.Address).Type = (int)OlMailRecipientType.olCC;
            foreach (var address in message.Bcc.Mailboxes) Recipients.Add(address.Address).Type = (int)OlMailRecipientType.olBCC;
            if (message.Date != DateTimeOffset.MinValue) { SentOn = message.Date.LocalDateTime; Sent = true; }
            Categories = message.Headers["Keywords"] ?? "";
            foreach (var header in message.Headers.Where(h => h.Field == "X-User-Property"))
            {
                int split = header.Value.IndexOf('=');
                UserProperties.Add(header.Value.Substring(0, split)).Value = header.Value.Substring(split + 1);
            }
            Body = message.TextBody ?? "";
            HTMLBody = message.HtmlBody ?? "";
            foreach (var part in message.BodyParts.OfType<MimePart>().Where(p => p.FileName != null))
            {
                using (var stream = new MemoryStream())
                {
                    part.Content.DecodeTo(stream);
                    Attachments.Add(part.FileName, stream.ToArray()).ContentId = part.ContentId;
                }
            }
        }
    }

    public class Attachments : COMObject
    {
        internal Attachments(MailItem parent) { Set(parent, "Parent"); Set(new List<Attachment>(), "List"); }

        internal List<Attachment> List => Get<List<Attachment>>();
        public int Count => List.Count;
        public Attachment this[int index] => List[index - 1];

        /// <summary>Attaches a file by its path, or an e-mail item as an embedded item.</summary>
        public Attachment Add(object source)
        {
            if (source is MailItem mail)
            {
                using (var stream = new MemoryStream())
                {
                    mail.ToMime().WriteTo(stream);
                    var attachment = Add(EmailFile(mail.Subject), stream.ToArray());
                    attachment.Set((int)OlAttachmentType.olEmbeddeditem, "Type");
                    return attachment;
                }
            }
            var path = (string)source;
            // The item's Type stays olByValue for files; Outlook's position and display-name
            // arguments are not offered.
            return Add(Path.GetFileName(path), File.ReadAllBytes(path));
        }

        private static string EmailFile(string subject) => string.Concat(subject.Split(Path.GetInvalidFileNameChars())) + ".msg";

        internal Attachment Add(string fileName, byte[] content)
        {
            var attachment = new Attachment(Get<MailItem>("Parent"), fileName, content);
            List.Add(attachment);
            return attachment;
        }
    }

    public class Attachment : COMObject
    {
        internal Attachment(MailItem parent, string fileName, byte[] content)
        {
            Set(parent, "Parent");
            Set(fileName, "FileName");
            Set(content, "Content");
            Set((int)OlAttachmentType.olByValue, "Type");
        }

        public object Parent => Get<MailItem>();
        public string FileName => Get<string>();
        public int Type => Get<int>();
        internal byte[] Content => Get<byte[]>();
        internal string ContentId { get => Get<string>(); set => Set(value); }
        public PropertyAccessor PropertyAccessor => new PropertyAccessor(new Dictionary<string, object>
        {
            ["http://schemas.microsoft.com/mapi/proptag/0x3712001F"] = ContentId
        });

        /// <summary>
        /// For an embedded mail item this writes the MIME text that Add stored, not an Outlook .msg
        /// file.
        /// </summary>
        public void SaveAsFile(string path) => File.WriteAllBytes(path, Content);

        public void Delete() => ((MailItem)Parent).Attachments.List.Remove(this);
    }

    /// <summary>MAPI properties by schema name; an unknown one throws as in Outlook.</summary>
    public class PropertyAccessor : COMObject
    {
        internal PropertyAccessor(Dictionary<string, object> values) { Set(values, "Values"); }

        public object GetProperty(string schemaName)
        {
            if (!Get<Dictionary<string, object>>("Values").TryGetValue(schemaName, out var value))
                throw new System.Runtime.InteropServices.COMException("The property \"" + schemaName + "\" is unknown or cannot be found.");
            return value;
        }
    }

    public class Recipients : COMObject
    {
        internal Recipients() { Set(new List<Recipient>(), "List"); }
        internal List<Recipient> List => Get<List<Recipient>>();
        public int Count => List.Count;
        public Recipient this[int index] => List[index - 1];

        public Recipient Add(string address)
        {
            var recipient = new Recipient(address, OlMailRecipientType.olTo);
            List.Add(recipient);
            return recipient;
        }
    }

    public class Recipient : COMObject
    {
        internal Recipient(string address, OlMailRecipientType type) { Set(address, "Address"); Set((int)type, "Type"); }
        public string Address => Get<string>();
        public int Type { get => Get<int>(); set => Set(value); }
        public AddressEntry AddressEntry => new AddressEntry(Address);
    }

    /// <summary>An Internet address; Outlook's contacts and Exchange users are not kept here.</summary>
    public class AddressEntry : COMObject
    {
        internal AddressEntry(string address) { Set(address, "Address"); }
        public string Address => Get<string>();
        /// <summary>
        /// Name is the address itself, unlike Outlook, which gives the entry's display name.
        /// </summary>
        public string Name => Address;
        public OlAddressEntryUserType AddressEntryUserType => OlAddressEntryUserType.olSmtpAddressEntry;
        public PropertyAccessor PropertyAccessor => new PropertyAccessor(new Dictionary<string, object> { ["http://schemas.microsoft.com/mapi/proptag/0x39FE001E"] = Address });
        public ContactItem GetContact() => null;
        public ExchangeUser GetExchangeUser() => null;
        public ExchangeDistributionList GetExchangeDistributionList() => null;
    }

    public class ContactItem : COMObject
    {
        public string Email1Address => Get<string>();
        public string Email2Address => Get<string>();
        public string Email3Address => Get<string>();
    }

    public class ExchangeUser : COMObject
    {
        public string PrimarySmtpAddress => Get<string>();
    }

    public class ExchangeDistributionList : COMObject
    {
        public string PrimarySmtpAddress => Get<string>();
    }

    public class UserProperties : COMObject
    {
        internal UserProperties() { Set(new List<UserProperty>(), "List"); }
        internal List<UserProperty> List => Get<List<UserProperty>>();
        public int Count => List.Count;

        public UserProperty Find(string name, object custom = null) => List.FirstOrDefault(p => p.Name == name);

        /// <summary>
        /// The type and the other arguments are ignored, so Value keeps whatever is assigned
        /// without conversion to a property type.
        /// </summary>
        public UserProperty Add(string name, object type = null, object addToFolderFields = null, object displayFormat = null)
        {
            var property = new UserProperty(this, name);
            List.Add(property);
            return property;
        }
    }

    public class UserProperty : COMObject
    {
        internal UserProperty(UserProperties owner, string name) { Set(owner, "Owner"); Set(name, "Name"); }
        public string Name => Get<string>();
        public object Value { get => Get<object>(); set => Set(value); }
        public void Delete() => Get<UserProperties>("Owner").List.Remove(this);
    }

    public class Categories : COMObject
    {
        internal Categories() { Set(new List<Category>(), "List"); }
        internal List<Category> List => Get<List<Category>>();
        public int Count => List.Count;
        public Category this[object name] => name is int index ? List[index - 1] : List.FirstOrDefault(c => c.Name == (string)name);

        /// <summary>
        /// The shortcutKey argument is ignored.
        /// </summary>
        public Category Add(string name, object color = null, object shortcutKey = null)
        {
            var category = new Category(name, (OlCategoryColor)(color ?? OlCategoryColor.olCategoryColorNone));
            List.Add(category);
            return category;
        }
    }

    public class Category : COMObject
    {
        internal Category(string name, OlCategoryColor color) { Set(name, "Name"); Set(color, "Color"); }
        public string Name => Get<string>();
        public OlCategoryColor Color => Get<OlCategoryColor>();
    }

    public class Explorers : COMObject
    {
        internal Explorers(_Application application) { Set(application, "Application"); Set(new List<Explorer>(), "List"); }
        internal List<Explorer> List => Get<List<Explorer>>();
        public int Count => List.Count;
        public Explorer this[int index] => List[index - 1];

        /// <summary>Opens an explorer on the folder and raises NewExplorer.</summary>
        public Explorer Add(MAPIFolder folder, object displayMode = null)
        {
            var explorer = new Explorer(Get<_Application>("Application"), folder, this);
            List.Add(explorer);
            Get<Explorers_NewExplorerEventHandler>("NewExplorer")?.Invoke(explorer);
            return explorer;
        }

        public event Explorers_NewExplorerEventHandler NewExplorerEvent { add => On(value, "NewExplorer"); remove => Off(value, "NewExplorer"); }
    }

    public class _Explorer : COMObject
    {
        internal _Explorer() { }
        public _Explorer(COMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        public _Application Application => Get<_Application>();
        public MAPIFolder CurrentFolder => Get<MAPIFolder>();
        public int Left { get => Get<int>(); set => Set(value); }
        public Selection Selection => new Selection(Get<List<object>>("Selected"));
        public AttachmentSelection AttachmentSelection => new AttachmentSelection(Get<List<Attachment>>("SelectedAttachments"));
        public object ActiveInlineResponse => Get<object>();
        /// <summary>
        /// Each explorer gets its own CommandBars holding only "Menu Bar", not Outlook's built-in
        /// bars.
        /// </summary>
        public CommandBars CommandBars => Lazy(() => new CommandBars());

        /// <summary>Selects the items (Outlook's AddToSelection after ClearSelection) and raises SelectionChange.</summary>
        public void Select(params MailItem[] items)
        {
            Set(new List<object>(items), "Selected");
            Set(new List<Attachment>(), "SelectedAttachments");
            Get<Explorer_SelectionChangeEventHandler>("SelectionChange")?.Invoke();
        }

        /// <summary>Selects attachments of the item shown in the reading pane.</summary>
        public void SelectAttachments(params Attachment[] attachments) => Set(new List<Attachment>(attachments), "SelectedAttachments");

        /// <summary>Starts a reply in the reading pane and raises InlineResponse.</summary>
        public MailItem ReplyInline(MailItem original)
        {
            var reply = new MailItem(Application) { Subject = "RE: " + original.Subject };
            reply.Recipients.Add(original.SenderEmailAddress);
            Set(reply, "ActiveInlineResponse");
            Get<Explorer_InlineResponseEventHandler>("InlineResponse")?.Invoke(reply);
            return reply;
        }

        public void Close()
        {
            Get<Explorers>("Explorers").List.Remove((Explorer)this);
            Get<Explorer_CloseEventHandler>("Close")?.Invoke();
        }

        public event Explorer_CloseEventHandler CloseEvent { add => On(value, "Close"); remove => Off(value, "Close"); }
        public event Explorer_SelectionChangeEventHandler SelectionChangeEvent { add => On(value, "SelectionChange"); remove => Off(value, "SelectionChange"); }
        public event Explorer_InlineResponseEventHandler InlineResponseEvent { add => On(value, "InlineResponse"); remove => Off(value, "InlineResponse"); }
    }

    public class Explorer : _Explorer
    {
        internal Explorer(_Application application, MAPIFolder folder, Explorers explorers)
        {
            Set(application, "Application");
            Set(folder, "CurrentFolder");
            Set(explorers, "Explorers");
            Set(new List<object>(), "Selected");
            Set(new List<Attachment>(), "SelectedAttachments");
        }
        public Explorer(COMObject parentObject, object comProxy) : base(parentObject, comProxy) { }
    }

    public class Selection : COMObject
    {
        internal Selection(List<object> items) { Set(items.ToList(), "List"); }
        public int Count => Get<List<object>>("List").Count;
        public object this[int index] => Get<List<object>>("List")[index - 1];
    }

    public class AttachmentSelection : COMObject
    {
        internal AttachmentSelection(List<Attachment> attachments) { Set(attachments.ToList(), "List"); }
        public AttachmentSelection(COMObject parentObject, object comProxy) : base(parentObject, comProxy) { }
        public int Count => Get<List<Attachment>>("List").Count;
        public Attachment this[int index] => Get<List<Attachment>>("List")[index - 1];
        public _Application Application => ((MailItem)this[1].Parent).Application;
    }

    public class Inspectors : COMObject
    {
        internal Inspectors(_Application application) { Set(application, "Application"); Set(new List<Inspector>(), "List"); }
        public int Count => Get<List<Inspector>>("List").Count;
        public Inspector this[int index] => Get<List<Inspector>>("List")[index - 1];

        internal Inspector Open(MailItem item)
        {
            var inspector = new Inspector(item);
            Get<List<Inspector>>("List").Add(inspector);
            Get<Inspectors_NewInspectorEventHandler>("NewInspector")?.Invoke(inspector);
            return inspector;
        }

        public event Inspectors_NewInspectorEventHandler NewInspectorEvent { add => On(value, "NewInspector"); remove => Off(value, "NewInspector"); }
    }

    public class _Inspector : COMObject
    {
        internal _Inspector() { }
        public _Inspector(COMObject parentObject, object comProxy) : base(parentObject, comProxy) { }
        public object CurrentItem => Get<object>();
        public _Application Application => ((MailItem)CurrentItem).Application;
        public AttachmentSelection AttachmentSelection => new AttachmentSelection(Get<List<Attachment>>("SelectedAttachments"));

        /// <summary>Selects attachments of the open item.</summary>
        public void SelectAttachments(params Attachment[] attachments) => Set(new List<Attachment>(attachments), "SelectedAttachments");
    }

    public class Inspector : _Inspector
    {
        internal Inspector(MailItem item) { Set(item, "CurrentItem"); Set(new List<Attachment>(), "SelectedAttachments"); }
        public Inspector(COMObject parentObject, object comProxy) : base(parentObject, comProxy) { }
    }
}

namespace NetOffice.OutlookApi.Tools
{
    public delegate void OnStartupCompleteEventHandler(ref Array custom);
    public delegate void OnBeginShutdownEventHandler(ref Array custom);

    /// <summary>
    /// The base of an Outlook COM add-in. Outlook (here the host program) sets Application and calls
    /// the IDTExtensibility2 steps: OnConnection, OnStartupComplete, OnBeginShutdown.
    /// </summary>
    public abstract class COMAddin : COMObject
    {
        public Application Application { get; private set; }

        public event OnStartupCompleteEventHandler OnStartupComplete;
        public event OnBeginShutdownEventHandler OnBeginShutdown;

        public void OnConnection(object application, int connectMode, object addInInst, ref Array custom)
        {
            // connectMode, addInInst and custom are ignored, and application must already be an
            // Application object, where NetOffice builds its wrapper from the COM object it is
            // handed.
            Application = (Application)application;
        }

        public void RaiseOnStartupComplete(ref Array custom) => OnStartupComplete?.Invoke(ref custom);

        public void RaiseOnBeginShutdown(ref Array custom) => OnBeginShutdown?.Invoke(ref custom);

        public virtual string GetCustomUI(string RibbonID) => null;

        protected string GetResourceText(string name)
        {
            using (var stream = GetType().Assembly.GetManifestResourceStream(name))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }
}

namespace NetOffice.Tools
{
    [AttributeUsage(AttributeTargets.Class)]
    public class COMAddinAttribute : Attribute
    {
        public COMAddinAttribute(string name, string description, int loadBehavior)
        {
            Name = name;
            Description = description;
            LoadBehavior = loadBehavior;
        }

        public string Name { get; }
        public string Description { get; }
        public int LoadBehavior { get; }
    }
}
