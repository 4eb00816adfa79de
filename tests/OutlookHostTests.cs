/*
 * Runs the add-in's user-facing jobs end to end by starting the example Outlook host executable
 * with a list of step strings and checking its text output, the settings file it writes and the
 * rows it leaves in the north drive database. Host puts the login steps in front of every run, so
 * each start signs in before doing anything else, except that a leading version step stays first.
 * Chosen prepares a machine whose saved settings already name a drive and profile, and Latest
 * reads columns of the newest email row. Tests share the Back collection, so they reuse one
 * sign-in server and the same databases.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The add-in's jobs, run by the example Outlook host as the README starts it.</summary>
    [Collection("Back")]
    public class OutlookHostTests
    {
        /// <summary>
        /// Login steps given to every host start through Host, using the account that the sign-in
        /// server accepts.
        /// </summary>
        static readonly string[] Login = { "OnChangeLoginUser=anna@example.org", "OnChangeLoginPassword=secret", "LoginButtonClick" };

        /// <summary>
        /// Builds the step list for one host start. If the first step is a version step it stays
        /// ahead of the login, so "version=12", "select=2" becomes version=12, the three login
        /// steps, then select=2. Any other list, including an empty one, just gets the login steps
        /// in front.
        /// </summary>
        static string Host(Machine machine, params string[] steps) =>
            machine.Run("OutlookHost.exe", steps.Length > 0 && steps[0].StartsWith("version=") ? steps.Take(1).Concat(Login).Concat(steps.Skip(1)).ToArray() : Login.Concat(steps).ToArray());

        /// <summary>Settings with the categories on, drive NORTH and profile Invoices chosen.</summary>
        static Machine Chosen(bool categories = true)
        {
            // The machine is created here and handed to the caller, which disposes it through its
            // using block.
            var machine = new Machine(false);
            // This first start saves the drive and profile choice into the settings file that the
            // next lines edit.
            Host(machine, "BCMaxDriveSelected=NORTH", "DocumentProfileSelected=2");
            string settings = Path.Combine(machine.Root, ".config", "ZenviNix", "DocMax.OutlookAddin.Settings.xml");
            // Only an AddCategory value stored as false is replaced, so the edit relies on the
            // first start having written false. Each later start then reads the chosen category
            // setting.
            File.WriteAllText(settings, File.ReadAllText(settings).Replace(">false</AddCategory", ">" + categories.ToString().ToLowerInvariant() + "</AddCategory"));
            return machine;
        }

        static object Latest(string sql) => Back.Query("north", sql.Replace("@email", "(SELECT max(id) FROM email)"));

        [Fact]
        public void LoginLoadsDrivesAndAWrongPasswordSaysWhy()
        {
            using (var machine = new Machine(false))
            {
                // Runs the host directly rather than through Host, so only the wrong password is
                // sent. The login view must stay visible, and the refusal reason must appear in
                // some log file under the machine's event log folder.
                string refused = machine.Run("OutlookHost.exe", "OnChangeLoginUser=anna@example.org", "OnChangeLoginPassword=wrong", "LoginButtonClick", "GetLoginVisible");
                Assert.Contains("GetLoginVisible: True", refused);
                Assert.Contains(Directory.GetFiles(Path.Combine(machine.Root, "eventlog"), "*.log", SearchOption.AllDirectories), f => File.ReadAllText(f).Contains("The email address or password is wrong."));
                // A second start on the same machine uses the correct login, after which the drive
                // and profile menus are filled with label and tag pairs.
                string output = Host(machine, "GetLoginVisible", "GetMenuBCMaxDrivesButtons", "GetMenuDocumentProfileButtons");
                Assert.Contains("GetLoginVisible: False", output);
                Assert.Contains("label=\"North drive\" tag=\"NORTH\"", output);
                Assert.Contains("label=\"Invoices\" tag=\"2\"", output);
            }
        }

        [Fact]
        public void DriveAndProfileChoiceIsKeptForTheNextStart()
        {
            using (var machine = Chosen())
            {
                // The label is read again after the refresh click to show that refreshing the
                // profiles keeps the saved choice.
                string output = Host(machine, "GetMenuBCMaxDriveLabel", "GetLabelDocumentProfileLabel", "RefreshDocumentProfileClick", "GetLabelDocumentProfileLabel");
                Assert.Contains("GetMenuBCMaxDriveLabel: North drive", output);
                Assert.Contains("GetLabelDocumentProfileLabel: Invoices", output);
                Assert.Contains("message: Completed retrieving document profiles.", output);
                // A separate start that picks another drive changes the label, so the saved choice
                // is only a starting value.
                Assert.Contains("GetMenuBCMaxDriveLabel: Main drive", Host(machine, "BCMaxDriveSelected=MAIN", "GetMenuBCMaxDriveLabel"));
            }
        }

        [Fact]
        public void SelectedEmailIsAddedWithItsAttachmentsAndMarked()
        {
            using (var machine = Chosen())
            {
                // The show step prints each item as folder, number, subject and its categories in
                // brackets. Both categories prove that the email and its attachments were marked.
                string output = Host(machine, "select=1", "GetExplorerAddWithProfileButtonEnabled", "OptionAddAttachmentsChanged=true", "ButtonAddExplorerClick", "show");
                Assert.Contains("GetExplorerAddWithProfileButtonEnabled: True", output);
                Assert.Contains("Inbox 1: Invoice March [Email Added to DocMax,Attachment Added to DocMax]", output);
                Assert.Equal("Invoice March", Latest("SELECT subject FROM email WHERE id = @email"));
                // Documents are ordered by id: the email's .msg file first, then the attachments
                // in order.
                Assert.Equal("Invoice March.msg invoice.pdf notes.txt", Latest("SELECT string_agg(file_name, ' ' ORDER BY id) FROM document WHERE email_id = @email"));
                // Attachments are the documents with a parent, and both carry the chosen profile.
                Assert.Equal(2L, Latest("SELECT count(*) FROM document WHERE profile_id = 2 AND parent_id IS NOT NULL AND email_id = @email"));
                // The one-minute window makes sure the log row comes from this run and not from an
                // earlier one.
                Assert.True((long)Back.Query("north", "SELECT count(*) FROM log WHERE message = 'End: AddEmailsToDocMax from an explorer window.' AND logged > now() - interval '1 minute'") > 0);
                Host(machine, "select=1,2", "ButtonAddExplorerClick");
                // The filter on max(id) - 2 keeps only the two emails added by this click, joined
                // to their file lists in id order.
                Assert.Equal("Invoice March: Invoice March.msg invoice.pdf notes.txt; Meeting notes: Meeting notes.msg", Back.Query("north", "SELECT string_agg(subject || ': ' || files, '; ' ORDER BY e.id) FROM email e JOIN (SELECT email_id, string_agg(file_name, ' ' ORDER BY id) AS files FROM document GROUP BY email_id) d ON d.email_id = e.id WHERE e.id > (SELECT max(id) - 2 FROM email)"));
            }
        }

        [Fact]
        public void AddButtonsFollowTheOptions()
        {
            using (var machine = Chosen())
            {
                var emails = Back.Query("north", "SELECT count(*) FROM email");
                // The enabled state is read with email adding off, then attachments on, then
                // attachments off. The button is expected to be enabled only while at least one of
                // the two is on.
                string output = Host(machine, "select=2", "OptionAddEmailChanged=false", "GetExplorerAddWithProfileButtonEnabled", "OptionAddAttachmentsChanged=true", "GetExplorerAddWithProfileButtonEnabled", "ButtonAddExplorerClick", "OptionAddAttachmentsChanged=false", "GetExplorerAddWithProfileButtonEnabled");
                // Each matching output line looks like "Name: True", so the second space-separated
                // token is the state.
                Assert.Equal(new[] { "False", "True", "False" }, output.Split('\n').Where(l => l.StartsWith("GetExplorerAddWithProfileButtonEnabled")).Select(l => l.Split(' ')[1].Trim()));
                // Comparing counts before and after shows that the click with email adding off
                // created no email row.
                Assert.Equal(emails, Back.Query("north", "SELECT count(*) FROM email"));
            }
        }

        [Fact]
        public void AttachmentsAloneAreAddedFromExplorerReadingWindowAndMenu()
        {
            using (var machine = Chosen(false))
            {
                // Each of the three adds below creates its own email row, so Latest sees only the
                // files of the most recent add.
                Host(machine, "select=1", "attachments=1", "ButtonAddAttachmentExplorerClick");
                Assert.Equal("invoice.pdf", Latest("SELECT string_agg(file_name, ' ') FROM document WHERE email_id = @email"));
                Host(machine, "open=1", "attachments=3", "ButtonAddAttachmentReadClick");
                Assert.Equal("notes.txt", Latest("SELECT string_agg(file_name, ' ') FROM document WHERE email_id = @email"));
                // Selecting two attachments from the context menu adds both under one new email
                // row.
                string output = Host(machine, "open=1", "attachments=1,3", "ButtonAddAttachmentContextMenuClick", "show");
                Assert.Equal("invoice.pdf notes.txt", Latest("SELECT string_agg(file_name, ' ' ORDER BY id) FROM document WHERE email_id = @email"));
                Assert.Contains("Inbox 1: Invoice March []", output);
            }
        }

        [Fact]
        public void SentEmailIsAddedAsChosenWhenComposing()
        {
            using (var machine = Chosen())
            {
                string subject = "Roof " + Guid.NewGuid().ToString("N");
                // Three emails are sent: a new one with the add toggle pressed, a new one without
                // it, and an inline reply with the details toggle pressed. The expected numbers 2
                // to 4 show that Sent Items already holds one item.
                string output = Host(machine, "compose=" + subject, "ToggleButtonInspectorAddClick=true", "GetToggleButtonInspectorAddPressed", "send", "compose=Not added", "send", "select=2", "reply", "ToggleButtonInlineResponseAddWithDetailsClick=true", "send", "show");
                Assert.Contains("GetToggleButtonInspectorAddPressed: True", output);
                Assert.Contains("Sent Items 2: " + subject + " [Email Added to DocMax]", output);
                Assert.Contains("Sent Items 3: Not added []", output);
                Assert.Contains("Sent Items 4: RE: Meeting notes [Email Added to DocMax]", output);
                Assert.Equal(1L, Back.Query("north", "SELECT count(*) FROM email WHERE subject = '" + subject + "'"));
                // The stored options of the reply's document are the bitwise OR of the details
                // flag and the add-email flag.
                Assert.Equal((int)ZenviNix.DocMax.OutlookAddIn.DocMax.EmailRequestOptionFlags.AdditionalDetailsRequired | (int)ZenviNix.DocMax.OutlookAddIn.DocMax.EmailRequestOptionFlags.AddEmail, Latest("SELECT options FROM document WHERE email_id = @email"));
            }
        }

        [Fact]
        public void ClassicInterfaceOfOutlook2007RunsTheSameJobs()
        {
            using (var machine = Chosen())
            {
                // The version step stays first through Host. The click step finds a button by its
                // label, here the profile add button of the older interface.
                string output = Host(machine, "version=12", "select=2", "click=Add with Profile: Invoices", "show");
                Assert.Contains("Inbox 2: Meeting notes [Email Added to DocMax]", output);
                Assert.Equal("Meeting notes.msg", Latest("SELECT string_agg(file_name, ' ') FROM document WHERE email_id = @email"));
            }
        }
    }
}
