using Microsoft.Win32;
using Newtonsoft.Json;
using ZenviNix.Core.Algorithms;
using ZenviNix.Core.Utils;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace ZenviNix.Core.App
{
    /// <summary>
    /// Tokens sent by ZenviNix Login when opening BCMax.
    /// </summary>
    public class ZenviNixLoginToken
    {
        /// <summary>
        /// The user's Login identifier.
        /// </summary>
        public string LoginName { get; set; }

        /// <summary>
        /// The class of Login that has been tied to this session.
        /// </summary>
        public ZenviNixLoginClass LoginClass { get; set; }

        /// <summary>
        /// The email address of the authenticated principal.
        /// </summary>
        public string LoginEmailAddress { get; set; }

        /// <summary>
        /// The time at which this token expires.
        /// </summary>
        public DateTime ExpiryDate { get; set; }

        /// <summary>
        /// Drive tokens supported by this authenticated principal.
        /// </summary>
        public DriveToken[] Drives { get; set; }

        /// <summary>
        /// Serializes the specified login token to the provided stream as XML.
        /// </summary>
        public static void Serialize(ZenviNixLoginToken token, Stream saveStream)
        {
            var serializer = new XmlSerializer(typeof(ZenviNixLoginToken));
            serializer.Serialize(saveStream, token);
        }

        /// <summary>
        /// Deserializes a login token from the provided stream.
        /// </summary>
        public static ZenviNixLoginToken Deserialize(Stream stream)
        {
            var deserializer = new XmlSerializer(typeof(ZenviNixLoginToken));
            return (ZenviNixLoginToken)deserializer.Deserialize(stream);
        }

        public static string Encrypt(ZenviNixLoginToken token)
        {
            using (var ms = new MemoryStream())
            {
                Serialize(token, ms);
                return BCMaxXorEncryption.Encrypt(Encoding.UTF8.GetString(ms.ToArray()));
            }
        }

        public static ZenviNixLoginToken Decrypt(string encryptedString)
        {
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(BCMaxXorEncryption.Decrypt(encryptedString))))
            {
                return Deserialize(ms);
            }
        }

        private const string LOCAL_MACHINE_REGISTRY_PATH = @"SOFTWARE\Midanex\BCMax";

        private static string RegistryKeyForEnvironment(int environmentIndex)
        {
            if (environmentIndex == 0)
            {
                return LOCAL_MACHINE_REGISTRY_PATH;
            }
            else
            {
                return $@"{LOCAL_MACHINE_REGISTRY_PATH}\{environmentIndex}";
            }
        }

        /// <summary>
        /// Retrieves the ZenviNix Login environment for the specified BCMax instance (identified by index)
        /// </summary>
        public static ZenviNixLoginEnvironment GetLoginEnvironment(int environmentIndex = 0)
        {
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                var bcMaxKeyPath = RegistryKeyForEnvironment(environmentIndex);
                using (var bcMaxKey = hklm.OpenSubKey(bcMaxKeyPath))
                {
                    if (bcMaxKey is null)
                        return ZenviNixLoginEnvironment.Prod;

                    return (ZenviNixLoginEnvironment)Enum.Parse(typeof(ZenviNixLoginEnvironment), bcMaxKey.GetValue("Environment", "PROD").ToString(), true);
                }
            }
        }

        public class DriveToken
        {
            /// <summary>
            /// Represents a reference that maps to a back-end database
            /// </summary>
            public string ManagerReference { get; set; }

            /// <summary>
            /// Represents the drive path where the Pre-BCMax data is stored (eg. _DAT files, etc.)
            /// </summary>
            public string BCMaxDataPath { get; set; }

            /// <summary>
            /// Contains information for connecting to the drive's SQL database(s)
            /// </summary>
            public DriveDatabaseConnectionInfo DatabaseInfo { get; set; }

            /// <summary>
            /// Lists the modules that the authenticated principal has available for this drive.
            /// </summary>
            public string[] AvailableModules { get; set; }
        }

        public class DriveDatabaseConnectionInfo
        {
            /// <summary>
            /// The SQL server that should connected to
            /// </summary>
            public string Server { get; set; }

            /// <summary>
            /// The username to SQL login with
            /// </summary>
            public string Username { get; set; }

            /// <summary>
            /// The password to SQL login with
            /// </summary>
            public string Password { get; set; }

            /// <summary>
            /// If available, an Authentication Login username.
            /// </summary>
            public string AdminUsername { get; set; }

            /// <summary>
            /// If available, an Authentication Login password.
            /// </summary>
            public string AdminPassword { get; set; }

            /// <summary>
            /// The database containing the back-end database of the BC Max data
            /// </summary>
            public string DatabaseNameBCMax { get; set; }

            /// <summary>
            /// The database containing the front-end database of the BC Max data
            /// </summary>
            public string DatabaseNameSite { get; set; }

            /// <summary>
            /// The default command timeout in seconds.
            /// </summary>
            public int DefaultCommandTimeoutSeconds { get; set; }
        }

        public static async Task<ZenviNixLoginToken> RetrieveLoginTokenFromZenviNixLoginAsync(ZenviNixLoginEnvironment env, string emailAddress, string password)
        {
            ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            using (var httpClient = new HttpClient())
            {
                httpClient.BaseAddress = new ZenviNixUri(env).DataSyncPublic;
                var loginRequest = new PortalSignInRequest
                {
                    Email = emailAddress,
                    Password = password,
                    BCMaxVersion = "1.0",
                    MachineName = System.Environment.MachineName,
                    InstanceDetails = ""
                };
                using (var loginContent = new StringContent(JsonConvert.SerializeObject(loginRequest), Encoding.UTF8, "application/json") { })
                {
                    using (var response = await httpClient.PutAsync("auth/login/portal-login", loginContent))
                    {
                        if (response.StatusCode != System.Net.HttpStatusCode.Unauthorized && response.StatusCode != System.Net.HttpStatusCode.OK)
                            response.EnsureSuccessStatusCode();
                        var portalSignInResult = JsonConvert.DeserializeObject<ZenviNixApiResult<PortalSignInResult>>(await response.Content.ReadAsStringAsync());
                        if (!portalSignInResult.Data.Success)
                            throw new Exception(portalSignInResult.Data.FailReason);
                        return ZenviNixLoginToken.Decrypt(portalSignInResult.Data.EncryptedToken);
                    }
                }
            }
        }

        public static async Task<ZenviNixLoginToken> RetrieveLoginTokenFromZenviNixOneTimeAccessAsync(ZenviNixLoginEnvironment env, string accessToken)
        {
            ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            using (var httpClient = new HttpClient())
            {
                httpClient.BaseAddress = new ZenviNixUri(env).DataSyncPublic;
                using (var response = await httpClient.GetAsync("auth/login/one-time-access/" + Uri.EscapeDataString(accessToken)))
                {
                    if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                        throw new Exception("Access code not found or already used");
                    response.EnsureSuccessStatusCode();
                    var loginSessionResult = JsonConvert.DeserializeObject<ZenviNixApiResult<string>>(await response.Content.ReadAsStringAsync());
                    return ZenviNixLoginToken.Decrypt(loginSessionResult.Data);
                }
            }
        }

        public class PortalSignInRequest
        {
            public string Email { get; set; }
            public string Password { get; set; }
            public string MachineName { get; set; }
            public string BCMaxVersion { get; set; }
            public string InstanceDetails { get; set; }
        }

        public class PortalSignInResult
        {
            public bool Success { get; set; }
            public string FailReason { get; set; }
            public string EncryptedToken { get; set; }
        }
    }
}
