// Example host for the Outlook add-in of 003_ZenviNix. It plays Outlook's part on the Outlook
// stand-in and no more: it opens a mailbox from the mail files it ships, creates ThisAddIn and
// connects it as Outlook connects a COM add-in, asks GetCustomUI for each ribbon, and then runs
// the steps of its command line in order, where a step is a ribbon callback by name or a user's
// action in Outlook.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using NetOffice.OfficeApi;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;
using ZenviNix.Core.Logging;
using ZenviNix.DocMax.OutlookAddIn;

namespace OutlookHost
{
    public class RibbonControl : IRibbonControl
    {
        public string Id { get; set; }
        public object Context { get; set; }
        public string Tag { get; set; }
    }

    public class RibbonUI : IRibbonUI
    {
        public void Invalidate() { }
        public void InvalidateControl(string controlId) { }
    }

    public static class Program
    {
        private static readonly string[] RibbonIds = { "Microsoft.Outlook.Explorer", "Microsoft.Outlook.Mail.Read", "Microsoft.Outlook.Mail.Compose" };

        /// <summary>
        /// OutlookHost.exe [version=12] step...; a step is a ribbon callback (Name, Name=text,
        /// Name=true|false, or Name=tag for a menu button) or one of select=1,2 (Inbox items in the
        /// explorer), attachments=1,2 (of the selected or opened item), open=N (Inbox item in an
        /// inspector), compose=subject, reply (inline response to the selected item), send (the
        /// composed item or the reply), click=caption (Outlook 2007 command bar button), show.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // The user reads each message box the add-in shows and presses OK.
            var confirm = new System.Windows.Forms.Timer { Interval = 100 };
            confirm.Tick += (sender, e) =>
            {
                foreach (var form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToList())
                {
                    var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form) ?? form.Text;
                    Console.WriteLine("message: " + text);
                    form.Close();
                }
            };
            confirm.Start();
            // The add-in's installer registers its event source (kept by Mono where MONO_EVENTLOG_TYPE says).
            if (!System.Diagnostics.EventLog.SourceExists(EventLogger.EventSourceName_OutlookAddin))
                System.Diagnostics.EventLog.CreateEventSource(EventLogger.EventSourceName_OutlookAddin, EventLogger.EventLogName);
            var application = new Application();
            if (args.Length > 0 && args[0].StartsWith("version="))
            {
                application.Version = args[0].Substring(8) + ".0.0.0";
                args = args.Skip(1).ToArray();
            }
            var session = application.Session;
            foreach (var file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "mailbox"), "*.eml").OrderBy(f => f))
            {
                var folder = Path.GetFileName(file).StartsWith("Sent Items") ? OlDefaultFolders.olFolderSentMail : OlDefaultFolders.olFolderInbox;
                session.GetDefaultFolder(folder).Items.Add((MailItem)session.OpenSharedItem(file));
            }
            var inbox = session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
            var explorer = application.Explorers.Add(inbox);

            var addIn = new ThisAddIn();
            Array custom = new object[0];
            addIn.OnConnection(application, 0, null, ref custom);
            addIn.RaiseOnStartupComplete(ref custom);
            foreach (var ribbonId in RibbonIds)
            {
                var ribbon = XDocument.Parse(addIn.GetCustomUI(ribbonId));
                Console.WriteLine("ribbon " + ribbonId + ": " + ribbon.Descendants().Count(e => e.Attribute("id") != null) + " controls");
            }
            addIn.Ribbon_Load(new RibbonUI());

            Inspector inspector = null;
            MailItem composed = null;
            foreach (var step in args)
            {
                int split = step.IndexOf('=');
                string name = split < 0 ? step : step.Substring(0, split), value = split < 0 ? null : step.Substring(split + 1);
                switch (name)
                {
                    case "select":
                        explorer.Select(value.Split(',').Select(i => (MailItem)inbox.Items[int.Parse(i)]).ToArray());
                        break;
                    case "attachments":
                        var item = inspector != null ? (MailItem)inspector.CurrentItem : (MailItem)explorer.Selection[1];
                        var attachments = value.Split(',').Select(i => item.Attachments[int.Parse(i)]).ToArray();
                        if (inspector != null) inspector.SelectAttachments(attachments); else explorer.SelectAttachments(attachments);
                        break;
                    case "open":
                        inspector = ((MailItem)inbox.Items[int.Parse(value)]).Display();
                        break;
                    case "compose":
                        composed = (MailItem)application.CreateItem(0);
                        composed.Subject = value;
                        composed.SenderEmailAddress = session.CurrentUserAddress;
                        composed.Recipients.Add("ben@example.org");
                        composed.Body = "Written in the example host.";
                        inspector = composed.Display();
                        break;
                    case "reply":
                        composed = explorer.ReplyInline((MailItem)explorer.Selection[1]);
                        composed.SenderEmailAddress = session.CurrentUserAddress;
                        inspector = null;
                        break;
                    case "send":
                        composed.Send();
                        inspector = null;
                        break;
                    case "click":
                        var button = explorer.CommandBars["DocMax"].Controls.Concat(explorer.CommandBars["Menu Bar"].Controls.OfType<CommandBarPopup>().SelectMany(Controls))
                            .OfType<CommandBarButton>().First(b => b.Caption != null && b.Caption.Trim() == value);
                        button.Execute();
                        break;
                    case "show":
                        foreach (var folder in new[] { inbox, session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail) })
                            for (int i = 1; i <= folder.Items.Count; i++)
                            {
                                var mail = (MailItem)folder.Items[i];
                                Console.WriteLine(folder.Name + " " + i + ": " + mail.Subject + " [" + mail.Categories + "]");
                            }
                        break;
                    default:
                        Callback(addIn, name, value, explorer, inspector);
                        break;
                }
            }
            addIn.RaiseOnBeginShutdown(ref custom);
        }

        private static System.Collections.Generic.IEnumerable<CommandBarControl> Controls(CommandBarPopup popup) =>
            popup.Controls.Concat(popup.Controls.OfType<CommandBarPopup>().SelectMany(Controls));

        /// <summary>Calls a ribbon callback with the context Outlook gives it: the inspector for the read and compose ribbons, the attachment selection for the attachment menus, else the explorer.</summary>
        private static void Callback(ThisAddIn addIn, string name, string value, Explorer explorer, Inspector inspector)
        {
            var method = typeof(ThisAddIn).GetMethod(name, BindingFlags.Public | BindingFlags.Instance);
            if (method == null || method.GetParameters().FirstOrDefault()?.ParameterType != typeof(IRibbonControl))
                throw new ArgumentException("No ribbon callback " + name);
            object context = explorer;
            if (name.Contains("ContextMenu") || name == "ButtonAddAttachmentClick" || name == "ButtonAddWithDetailsAttachmentClick")
                context = inspector != null ? inspector.AttachmentSelection : explorer.AttachmentSelection;
            else if (inspector != null && !name.Contains("Explorer") && !name.Contains("InlineResponse"))
                context = inspector;
            var control = new RibbonControl { Id = name, Context = context, Tag = value };
            var parameters = method.GetParameters();
            object[] arguments = parameters.Length == 1 ? new object[] { control }
                : new object[] { control, parameters[1].ParameterType == typeof(string) ? (object)value : bool.Parse(value) };
            object result = method.Invoke(addIn, arguments);
            if (result is System.Drawing.Bitmap bitmap) result = "image " + bitmap.Width + "x" + bitmap.Height;
            if (method.ReturnType != typeof(void)) Console.WriteLine(name + ": " + result);
        }
    }
}
