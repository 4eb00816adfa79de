/*
 * Implements IBCMaxConnector directly against PostgreSQL. Login keeps a token. ListDrives opens
 * one connection per drive in the token to read the drive's display name. Every later call uses
 * that drive's database details to open a fresh connection and disposes it afterwards. Adding
 * e-mails groups the requests by destination drive; within one transaction per drive, it inserts
 * an email row once per e-mail object and a document row for each file and, recursively, for each
 * of its attachments, linked by parent id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Npgsql;
using ZenviNix.Core.App;
using ZenviNix.Core.Logging;
using ZenviNix.DocMax.OutlookAddIn.DocMax;

namespace ZenviNix.DocMax.OutlookAddIn.BCMaxConnectors
{
    public interface IBCMaxConnector
    {
        bool IsLoggedIn { get; }
        void Login(string user, string password);
        IList<BCMaxDrive> ListDrives();
        IList<DocumentProfile> GetDocumentProfiles(BCMaxDrive drive);
        int PrepareEmail(AddEmailsRequest request);
        bool AddPreparedEmailToDocMax(int id, List<AddEmailsRequest> requests);
        bool WriteLog(BCMaxDrive drive, LogLevel level, string message);
    }

    /// <summary>
    /// Signs in through ZenviNix Login and then works on each drive's database directly, with the
    /// connection details the login token carries.
    /// </summary>
    public class BCMaxDirectDatabaseConnector : IBCMaxConnector
    {
        private ZenviNixLoginToken _Token;

        /// <summary>
        /// A token past its ExpiryDate, compared with local time, counts as logged out, although
        /// _Token is kept until the next Login.
        /// </summary>
        public bool IsLoggedIn => _Token != null && _Token.ExpiryDate > DateTime.Now;

        /// <summary>
        /// Throws with the sign-in service's reason when the login is refused; the add-in then
        /// stays logged out. The sign-in runs on the thread pool, as the calling thread waits for it
        /// and may have a synchronization context that its awaits would post back to.
        /// </summary>
        public void Login(string user, string password)
        {
            _Token = null;
            try
            {
                _Token = Task.Run(() => ZenviNixLoginToken.RetrieveLoginTokenFromZenviNixLoginAsync(ZenviNixLoginToken.GetLoginEnvironment(), user, password)).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                // The original exception stays as InnerException, so the service's own error is
                // still reachable.
                throw new InvalidOperationException("Login failed: " + ex.Message, ex);
            }
        }

        public IList<BCMaxDrive> ListDrives()
        {
            var drives = new List<BCMaxDrive>();
            // A null token yields no drives rather than an exception.
            foreach (var driveToken in _Token?.Drives ?? new ZenviNixLoginToken.DriveToken[0])
            {
                var drive = new BCMaxDrive { ManagerReference = driveToken.ManagerReference, DatabaseInfo = driveToken.DatabaseInfo };
                // Every drive's database is contacted while listing, so one unreachable drive
                // makes the whole call throw.
                using (var connection = Open(drive))
                using (var command = new NpgsqlCommand("SELECT name FROM drive LIMIT 1", connection))
                {
                    // ExecuteScalar gives null when there is no row and DBNull for a null name;
                    // "as string" turns both into null. Either way the drive shows its manager
                    // reference instead.
                    drive.DisplayText = command.ExecuteScalar() as string ?? drive.ManagerReference;
                }
                drives.Add(drive);
            }
            return drives;
        }

        public IList<DocumentProfile> GetDocumentProfiles(BCMaxDrive drive)
        {
            var profiles = new List<DocumentProfile>();
            using (var connection = Open(drive))
            using (var command = new NpgsqlCommand("SELECT id, name FROM document_profile ORDER BY name", connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Ids are read as 64-bit values, matching AddEmailsRequest.DocumentProfileId,
                    // which AddFile stores as the profile.
                    profiles.Add(new DocumentProfile { Id = reader.GetInt64(0), DisplayName = reader.GetString(1) });
                }
            }
            return profiles;
        }

        /// <summary>
        /// Records nothing: each e-mail is recorded with its documents, in the same transaction, when
        /// they are added.
        /// </summary>
        public int PrepareEmail(AddEmailsRequest request)
        {
            return 0;
        }

        /// <summary>
        /// Stores each request's files, with the attachments of an e-mail file under it, on the
        /// request's drive and under its profile, each file under the record of its own e-mail.
        /// All of a drive's records are written in one transaction.
        /// </summary>
        public bool AddPreparedEmailToDocMax(int id, List<AddEmailsRequest> requests)
        {
            // Grouping by manager reference sends all rows for one drive through a single
            // connection and transaction.
            foreach (var driveRequests in requests.GroupBy(r => r.DestinationBCMaxDriveManagerReference))
            {
                // First throws when the reference is not among the listed drives. Drives handled
                // earlier in the loop are already committed by then.
                var drive = DocMaxOutlookGlobals.Instance.BCMaxDrives.First(d => d.ManagerReference == driveRequests.Key);
                // The e-mail id cache is kept per drive because the ids come from that drive's
                // email table.
                var emailIds = new Dictionary<EmailAddInfo, int>();
                using (var connection = Open(drive))
                using (var transaction = connection.BeginTransaction())
                {
                    foreach (var request in driveRequests)
                    {
                        foreach (var file in request.FilesToAdd)
                        {
                            AddFile(connection, emailIds, request, file, null);
                        }
                    }
                    // If an exception comes before Commit, disposing the transaction rolls back
                    // every row for this drive.
                    transaction.Commit();
                }
            }
            // Failures surface as exceptions, so the result is true whenever the method returns at
            // all.
            return true;
        }

        private static int AddEmail(NpgsqlConnection connection, Dictionary<EmailAddInfo, int> emailIds, EmailAddInfo email)
        {
            // The cache is keyed by object reference, since EmailAddInfo does not override Equals.
            // Files sharing one EmailAddInfo instance share one email row, while equal but
            // separate instances each get their own row.
            if (!emailIds.TryGetValue(email, out int id))
            {
                using (var command = new NpgsqlCommand("INSERT INTO email (subject, sender, recipients, sent) VALUES (@subject, @sender, @recipients, @sent) RETURNING id", connection))
                {
                    command.Parameters.AddWithValue("subject", (object)email.Subject ?? DBNull.Value);
                    command.Parameters.AddWithValue("sender", (object)email.Sender ?? DBNull.Value);
                    // To, then CC, then BCC are joined into one field with "; " between them. A
                    // null list throws.
                    command.Parameters.AddWithValue("recipients", string.Join("; ", email.Recipients.Concat(email.RecipientsCC).Concat(email.RecipientsBCC)));
                    command.Parameters.AddWithValue("sent", email.SentDateTime);
                    // RETURNING id makes ExecuteScalar give the new row's id. The cast to int
                    // requires that column to come back as a 32-bit integer.
                    emailIds[email] = id = (int)command.ExecuteScalar();
                }
            }
            return id;
        }

        /// <summary>
        /// Inserts one document row and then, depth first, one row for each attachment with
        /// parentId set to this row's id. Top-level files get a null parent.
        /// </summary>
        private static void AddFile(NpgsqlConnection connection, Dictionary<EmailAddInfo, int> emailIds, AddEmailsRequest request, EmailFileAddInfo file, int? parentId)
        {
            using (var command = new NpgsqlCommand("INSERT INTO document (email_id, profile_id, options, file_name, content, is_mail_item, full_text, parent_id) VALUES (@email, @profile, @options, @name, @content, @mail, @text, @parent) RETURNING id", connection))
            {
                // The email row is written before the document row that refers to it. Each file
                // uses its own EmailInfo, so an attachment can point to a different e-mail than
                // its parent.
                command.Parameters.AddWithValue("email", AddEmail(connection, emailIds, file.EmailInfo));
                command.Parameters.AddWithValue("profile", request.DocumentProfileId);
                command.Parameters.AddWithValue("options", (int)request.Options);
                // Only the bare file name is stored, while the content is read in full from the
                // original path.
                command.Parameters.AddWithValue("name", Path.GetFileName(file.FileName));
                command.Parameters.AddWithValue("content", File.ReadAllBytes(file.FileName));
                command.Parameters.AddWithValue("mail", file.IsMailItem);
                command.Parameters.AddWithValue("text", (object)file.FullText ?? DBNull.Value);
                command.Parameters.AddWithValue("parent", (object)parentId ?? DBNull.Value);
                int fileId = (int)command.ExecuteScalar();
                // A null Attachments list is treated as empty.
                foreach (var attachment in file.Attachments ?? new List<EmailFileAddInfo>())
                {
                    AddFile(connection, emailIds, request, attachment, fileId);
                }
            }
        }

        public bool WriteLog(BCMaxDrive drive, LogLevel level, string message)
        {
            using (var connection = Open(drive))
            using (var command = new NpgsqlCommand("INSERT INTO log (level, message) VALUES (@level, @message)", connection))
            {
                command.Parameters.AddWithValue("level", level.ToString());
                command.Parameters.AddWithValue("message", (object)message ?? DBNull.Value);
                // Returns true only when exactly one row was inserted.
                return command.ExecuteNonQuery() == 1;
            }
        }

        private static NpgsqlConnection Open(BCMaxDrive drive)
        {
            var info = drive.DatabaseInfo;
            var builder = new NpgsqlConnectionStringBuilder
            {
                Host = info.Server,
                Username = info.Username,
                Password = info.Password,
                Database = info.DatabaseNameBCMax,
                CommandTimeout = info.DefaultCommandTimeoutSeconds > 0 ? info.DefaultCommandTimeoutSeconds : 30
            };
            var connection = new NpgsqlConnection(builder.ConnectionString);
            // The connection is returned already open, and each caller disposes it with using.
            connection.Open();
            return connection;
        }
    }
}

namespace ZenviNix.DocMax.OutlookAddIn.DocMax
{
    /// <summary>
    /// A drive of the login token, with the database it lives in.
    /// </summary>
    public class BCMaxDrive
    {
        public string ManagerReference { get; set; }
        public string DisplayText { get; set; }
        public ZenviNixLoginToken.DriveDatabaseConnectionInfo DatabaseInfo { get; set; }
    }

    public class DocumentProfile
    {
        public long Id { get; set; }
        public string DisplayName { get; set; }
    }
}
