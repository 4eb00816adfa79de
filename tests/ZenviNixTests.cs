/*
 * Holds the shared test fixture and direct tests of the add-in's libraries. Back is created once
 * for the Back collection: it points XDG_CONFIG_HOME at a fresh temporary folder, so settings are
 * written outside the real profile, and starts a sign-in server from users.json that the login
 * tests and the host tests both use. Query opens a new PostgreSQL connection for each call and
 * returns one scalar from the database of the given drive. ZenviNixTests calls token, file name,
 * MHTML, conversion, mail wrapper and connector code in process. The connector test keeps its
 * login state in the DocMaxOutlookGlobals singleton.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Npgsql;
using SignIn;
using Xunit;
using ZenviNix.Core.App;
using ZenviNix.Core.Extensions.StringExtensions;
using ZenviNix.Core.Logging;
using ZenviNix.DocMax.OutlookAddIn;
using ZenviNix.DocMax.OutlookAddIn.DocMax;
using ZenviNix.FileFormat;
using ZenviNix.FileFormat.Office;

namespace Tests
{
    /// <summary>The sign-in stand-in at the address of App.config, and settings in a temporary folder.</summary>
    public sealed class Back : IDisposable
    {
        /// <summary>
        /// The test output folder, where users.json and the mailbox files are read from.
        /// </summary>
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        public readonly SignInServer Server;

        public Back()
        {
            // Set before the server starts and before any settings are read. It is process-wide,
            // so every test in the run writes settings under the same new folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "zenvinix-" + Guid.NewGuid().ToString("N")));
            // Reads its accounts from users.json next to the test binaries.
            Server = new SignInServer(Path.Combine(Bin, "users.json"), "http://127.0.0.1:5080/");
        }

        /// <summary>
        /// The database name is built from the drive name, so "north" reads the database for the
        /// north drive.
        /// </summary>
        public static object Query(string drive, string sql)
        {
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Username=bcmax;Password=bcmax;Database=bcmax_" + drive))
            {
                connection.Open();
                // ExecuteScalar returns the first column of the first row, or null when there are
                // no rows. PostgreSQL count gives a bigint, which is why callers compare it with
                // long values.
                using (var command = new NpgsqlCommand(sql, connection)) return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Stops the server once all tests in the collection have finished.
        /// </summary>
        public void Dispose() => Server.Dispose();
    }

    /// <summary>
    /// xUnit creates one Back for every class marked with this collection name and does not run
    /// tests of the same collection in parallel.
    /// </summary>
    [CollectionDefinition("Back")]
    public class BackCollection : ICollectionFixture<Back> { }

    [Collection("Back")]
    public class ZenviNixTests
    {
        /// <summary>
        /// A single shared instance, so the logins and drive choices made in one test stay in place
        /// for the others.
        /// </summary>
        static DocMaxOutlookGlobals Globals => DocMaxOutlookGlobals.Instance;

        [Fact]
        public void LoginTokenSurvivesEncryption()
        {
            var token = new ZenviNixLoginToken
            {
                LoginName = "anna@example.org",
                LoginClass = ZenviNixLoginClass.OneTimeAccess,
                ExpiryDate = new DateTime(2027, 1, 2, 3, 4, 5),
                Drives = new[] { new ZenviNixLoginToken.DriveToken { ManagerReference = "MAIN", DatabaseInfo = new ZenviNixLoginToken.DriveDatabaseConnectionInfo { Server = "db", Password = "pw" } } }
            };
            string encrypted = ZenviNixLoginToken.Encrypt(token);
            // The login name must not show in plain text in the encrypted form.
            Assert.DoesNotContain("anna", encrypted);
            var back = ZenviNixLoginToken.Decrypt(encrypted);
            Assert.Equal(token.LoginName, back.LoginName);
            Assert.Equal(ZenviNixLoginClass.OneTimeAccess, back.LoginClass);
            Assert.Equal(token.ExpiryDate, back.ExpiryDate);
            Assert.Equal("pw", back.Drives.Single().DatabaseInfo.Password);
            // ThrowsAny accepts FormatException or any type derived from it.
            Assert.ThrowsAny<FormatException>(() => ZenviNixLoginToken.Decrypt("not a token"));
        }

        [Fact]
        public async System.Threading.Tasks.Task OneTimeAccessCodeWorksOnce()
        {
            var token = await ZenviNixLoginToken.RetrieveLoginTokenFromZenviNixOneTimeAccessAsync(ZenviNixLoginEnvironment.Prod, "ONE-TIME-1");
            Assert.Equal("anna@example.org", token.LoginName);
            // ThrowsAsync needs the exact Exception type, so a derived exception type would fail
            // the test. The message must say the code was already used.
            var again = await Assert.ThrowsAsync<Exception>(() => ZenviNixLoginToken.RetrieveLoginTokenFromZenviNixOneTimeAccessAsync(ZenviNixLoginEnvironment.Prod, "ONE-TIME-1"));
            Assert.Contains("already used", again.Message);
        }

        [Fact]
        public void FileNamesLoseInvalidCharacters()
        {
            // By default invalid characters are removed, here the slash and the null character.
            Assert.Equal("ab.txt", "a/b\0.txt".ToFileName());
            Assert.Equal("a_b.txt", "a/b.txt".ToFileName('_'));
            // When every character is invalid, the given default name is used.
            Assert.Equal("Email", "//".ToFileName(defaultName: "Email"));
            Assert.Throws<ArgumentException>(() => "".ToFileName());
            // A replacement character that is itself invalid is rejected rather than used.
            Assert.Throws<ArgumentException>(() => "a".ToFileName('/'));
            Assert.Equal("ab", "abc".Truncate(2));
            // The text is cut to six characters before the extension is added, so "Re report/2026"
            // becomes "Re rep" plus ".msg". The result is a path, hence GetFileName.
            string name = EmailDetailUtils.GetValidFileNameFromText("Re report/2026.msg", 6, "Email Message", ".msg");
            Assert.Equal("Re rep.msg", Path.GetFileName(name));
            Assert.Equal("Email Message.msg", Path.GetFileName(EmailDetailUtils.GetValidEmailFileName("")));
        }

        [Fact]
        public void MhtmlRepairJoinsTheHtmlPartAndDropsLinkTargets()
        {
            // A multipart document whose quoted-printable HTML part has a soft line break ("lin=")
            // followed by the rest of the line.
            var lines = new[]
            {
                "Content-Type: multipart/related; boundary=\"B\"", "", "--B", "Content-Type: text/html", "Content-Transfer-Encoding: quoted-printable", "",
                "<a href=3D\"x y\">lin=", "k</a>", "--B", "Content-Type: image/png", "", "data", "--B--"
            };
            // A copy is passed so that lines keeps its original length for the comparison below.
            var repaired = MhtmlUtils.RepairLines((string[])lines.Clone());
            // The two broken lines become one with a trailing space, the href value is emptied and
            // the 3D escape is left alone.
            Assert.Equal("<a href=3D\"\">link</a> ", repaired[6]);
            Assert.Equal("--B", repaired[7]);
            // Joining two lines into one leaves exactly one line fewer.
            Assert.Equal(lines.Length - 1, repaired.Length);
            var plain = new[] { "Content-Type: text/plain", "", "text" };
            // Input with no multipart content type is returned as the same array instance.
            Assert.Same(plain, MhtmlUtils.RepairLines(plain));
            var base64 = new[] { lines[0], "", "--B", "Content-Type: text/html; charset=\"utf-8\"", "Content-Transfer-Encoding: base64", "", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("<a href=\"x\">Grüße</a>")), "--B--" };
            // A base64 part is decoded, repaired and encoded again as UTF-8, so the non-ASCII text
            // comes back unchanged.
            Assert.Equal("<a href=\"\">Grüße</a>", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(MhtmlUtils.RepairLines(base64)[6])));
        }

        [Fact]
        public void DocumentsConvertToPdfAndXps()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "in.txt"), "Dear (Anna)\nSee you");
            // The last argument set to true selects PDF, and leaving it out selects XPS.
            Utils.ConvertDocumentToPdfOrXps(Path.Combine(folder, "in.txt"), Path.Combine(folder, "out.pdf"), true);
            string pdf = File.ReadAllText(Path.Combine(folder, "out.pdf"));
            Assert.StartsWith("%PDF", pdf);
            // Parentheses are escaped inside the PDF string literal, and the ' operator moves to
            // the next line before showing the text.
            Assert.Contains("(Dear \\(Anna\\)) '", pdf);
            Utils.ConvertDocumentToPdfOrXps(Path.Combine(folder, "in.txt"), Path.Combine(folder, "out.xps"));
            // An XPS file is a zip package, so the first fixed page is read as an entry and its
            // glyph text checked.
            using (var xps = System.IO.Compression.ZipFile.OpenRead(Path.Combine(folder, "out.xps")))
                Assert.Contains("UnicodeString=\"See you\"", new StreamReader(xps.GetEntry("Documents/1/Pages/1.fpage").Open()).ReadToEnd());
            Assert.ThrowsAny<Exception>(() => Utils.ConvertDocumentToPdfOrXps(Path.Combine(folder, "missing.txt"), Path.Combine(folder, "none.pdf"), true));
            // A failed conversion must not leave an output file behind.
            Assert.False(File.Exists(Path.Combine(folder, "none.pdf")));
        }

        [Fact]
        public void MailItemWrapperReadsSendOptionsCategoriesAndAttachments()
        {
            // Opens the mailbox's .eml file through Outlook automation, so the wrapper works on a
            // real mail item.
            var application = new NetOffice.OutlookApi.Application();
            var session = application.Session;
            var mail = (NetOffice.OutlookApi.MailItem)session.OpenSharedItem(Path.Combine(Back.Bin, "mailbox", "Inbox-1.eml"));
            using (var wrapper = new ZenviNix.DocMax.OutlookAddIn.Wrappers.MailItemWrapper(mail))
            {
                Assert.Equal(new[] { "invoice.pdf", "notes.txt" }, wrapper.Attachments.Select(a => a.FileName));
                wrapper.AddCategory("Email Added to DocMax");
                // Adding the same category twice must leave it in the list only once.
                wrapper.AddCategory("Email Added to DocMax");
                Assert.Equal("Email Added to DocMax", mail.Categories);
                mail.UserProperties.Add("UserPropertySendOption").Value = "Bogus";
                // An unknown send option value is reset to DoNotAdd, while a known one such as
                // AddWithDetails is kept.
                wrapper.SetDefaultSendOption();
                Assert.Equal("DoNotAdd", mail.UserProperties.Find("UserPropertySendOption").Value);
                mail.UserProperties.Find("UserPropertySendOption").Value = "AddWithDetails";
                wrapper.SetDefaultSendOption();
                Assert.Equal("AddWithDetails", mail.UserProperties.Find("UserPropertySendOption").Value);
                wrapper.ClearCustomProperties();
                Assert.False(wrapper.HasCustomProperty);
            }
        }

        [Fact]
        public void SupportedTypesAndLogCategories()
        {
            Assert.Contains(".msg", DocumentSupportInfo.SupportedOutlookDocumentFileExtensions);
            Assert.Contains(".xlsx", DocumentSupportInfo.SupportedOutlookDocumentFileExtensions);
            Assert.DoesNotContain(".png", DocumentSupportInfo.SupportedOutlookDocumentFileExtensions);
            Assert.Contains(".png", DocumentSupportInfo.SupportedOutlookImageFileExtensions);
            // Category names map to fixed strings that do not follow the enum names.
            Assert.Equal("LEVY.LOG", ZenviNixLogCategoryHelper.ToString(ZenviNixLogCategory.Levy));
            Assert.Equal("IncomeTaxRp", ZenviNixLogCategoryHelper.ToString(ZenviNixLogCategory.IncomeTaxReport));
        }

        [Fact]
        public void ConnectorLogsInListsDrivesAndProfilesAndAddsEmails()
        {
            var connector = Globals.BCMaxConnector;
            // Throws needs exactly InvalidOperationException, and the connector must stay logged
            // out.
            var refused = Assert.Throws<InvalidOperationException>(() => connector.Login("anna@example.org", "wrong"));
            Assert.Contains("password is wrong", refused.Message);
            Assert.False(connector.IsLoggedIn);

            // The login runs on its own thread with a Windows Forms synchronization context
            // installed, so it can wait on that context as the assertion message says.
            var login = new System.Threading.Thread(() =>
            {
                System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Windows.Forms.WindowsFormsSynchronizationContext());
                connector.Login("anna@example.org", "secret");
            });
            login.Start();
            // The join is limited to 60 seconds, so a hanging login fails the test instead of
            // blocking the run.
            Assert.True(login.Join(TimeSpan.FromSeconds(60)), "login waits on its own thread's synchronization context");
            Assert.True(connector.IsLoggedIn);
            // Initialize is called only after the login, since it loads the drives that the login
            // made available.
            Globals.Initialize();
            Assert.Equal(new[] { "Main drive", "North drive" }, Globals.BCMaxDrives.Select(d => d.DisplayText));
            // Profiles are listed for the current drive, so the drive must be chosen before they
            // are read.
            Globals.SetCurrentBCMaxDriveByManagerReference("NORTH");
            Assert.Equal(new[] { "Correspondence", "Invoices" }, Globals.DocumentProfiles.Select(p => p.DisplayName));

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".msg");
            File.WriteAllText(file, "mail");
            var email = new EmailAddInfo { Subject = "Quarterly", Sender = "ben@example.org", Recipients = new List<string> { "anna@example.org" }, RecipientsCC = new List<string>(), RecipientsBCC = new List<string>() };
            // The attachment entry points at the same temporary file as the email.
            var info = new EmailFileAddInfo { IsMailItem = true, EmailInfo = email, FileName = file, FullText = "body", Attachments = new List<EmailFileAddInfo> { new EmailFileAddInfo { EmailInfo = email, FileName = file } } };
            // PrepareEmail returns an id that AddPreparedEmailToDocMax needs, so the prepare call
            // must come first.
            int id = connector.PrepareEmail(new AddEmailsRequest { FilesToAdd = new List<EmailFileAddInfo> { info } });
            Assert.True(connector.AddPreparedEmailToDocMax(id, new List<AddEmailsRequest> { new AddEmailsRequest { DestinationBCMaxDriveManagerReference = "NORTH", DocumentProfileId = 2, Options = EmailRequestOptionFlags.AddEmail, FilesToAdd = new List<EmailFileAddInfo> { info } } }));
            // id is reused for the new email row's database id, which the next queries filter on.
            id = (int)Back.Query("north", "SELECT max(id) FROM email");
            Assert.Equal("Quarterly", Back.Query("north", "SELECT subject FROM email WHERE id = " + id));
            // Two documents with the profile, the email and its one attachment, of which only the
            // attachment has a parent.
            Assert.Equal(2L, Back.Query("north", "SELECT count(*) FROM document WHERE profile_id = 2 AND email_id = " + id));
            Assert.Equal(1L, Back.Query("north", "SELECT count(*) FROM document WHERE parent_id IS NOT NULL AND email_id = " + id));

            Assert.True(connector.WriteLog(Globals.CurrentBCMaxDrive, LogLevel.Warning, "note " + id));
            // The log level is stored as its name.
            Assert.Equal("Warning", Back.Query("north", "SELECT level FROM log WHERE message = 'note " + id + "'"));
            // A drive whose database name has no matching database on the server, so reading its
            // profiles must fail.
            var missing = new BCMaxDrive { ManagerReference = "GONE", DatabaseInfo = new ZenviNixLoginToken.DriveDatabaseConnectionInfo { Server = "127.0.0.1", Username = "bcmax", Password = "bcmax", DatabaseNameBCMax = "bcmax_gone" } };
            Assert.ThrowsAny<Exception>(() => connector.GetDocumentProfiles(missing));
        }
    }
}
