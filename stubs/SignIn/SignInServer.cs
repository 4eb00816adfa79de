// Stand-in for the ZenviNix Login sign-in service, which is not rebuilt here. It serves the two
// calls the add-in makes (PUT auth/login/portal-login and GET auth/login/one-time-access/{code})
// over HTTP on this machine, for the users of a JSON file, and answers with a login token that the
// project's own ZenviNixLoginToken.Encrypt builds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using ZenviNix.Core.App;
using ZenviNix.Core.Utils;

namespace SignIn
{
    public class User
    {
        public string Email { get; set; }
        public string Password { get; set; }
        public string OneTimeCode { get; set; }
        public ZenviNixLoginToken.DriveToken[] Drives { get; set; }
    }

    public sealed class SignInServer : IDisposable
    {
        private readonly HttpListener _Listener = new HttpListener();
        private readonly List<User> _Users;

        /// <summary>Serves the users of the file at the prefix, such as http://127.0.0.1:5080/.</summary>
        public SignInServer(string usersFile, string prefix)
        {
            _Users = JsonConvert.DeserializeObject<List<User>>(File.ReadAllText(usersFile));
            _Listener.Prefixes.Add(prefix);
            _Listener.Start();
            _Listener.BeginGetContext(Serve, null);
        }

        private void Serve(IAsyncResult result)
        {
            HttpListenerContext context;
            try { context = _Listener.EndGetContext(result); }
            catch (Exception) { return; }
            _Listener.BeginGetContext(Serve, null);
            var path = context.Request.Url.AbsolutePath;
            if (context.Request.HttpMethod == "PUT" && path.EndsWith("/auth/login/portal-login"))
            {
                var request = JsonConvert.DeserializeObject<ZenviNixLoginToken.PortalSignInRequest>(new StreamReader(context.Request.InputStream).ReadToEnd());
                var user = _Users.FirstOrDefault(u => string.Equals(u.Email, request.Email, StringComparison.OrdinalIgnoreCase) && u.Password == request.Password);
                var answer = user == null
                    ? new ZenviNixLoginToken.PortalSignInResult { Success = false, FailReason = "The email address or password is wrong." }
                    : new ZenviNixLoginToken.PortalSignInResult { Success = true, EncryptedToken = Token(user, ZenviNixLoginClass.Portal) };
                Answer(context, user == null ? HttpStatusCode.Unauthorized : HttpStatusCode.OK, new ZenviNixApiResult<ZenviNixLoginToken.PortalSignInResult> { Data = answer, Count = 1 });
            }
            else if (context.Request.HttpMethod == "GET" && path.Contains("/auth/login/one-time-access/"))
            {
                var code = Uri.UnescapeDataString(path.Substring(path.LastIndexOf('/') + 1));
                User user;
                lock (_Users) user = _Users.FirstOrDefault(u => u.OneTimeCode != null && u.OneTimeCode == code);
                if (user == null)
                {
                    Answer(context, HttpStatusCode.NotFound, null);
                    return;
                }
                user.OneTimeCode = null;
                Answer(context, HttpStatusCode.OK, new ZenviNixApiResult<string> { Data = Token(user, ZenviNixLoginClass.OneTimeAccess), Count = 1 });
            }
            else
            {
                Answer(context, HttpStatusCode.NotFound, null);
            }
        }

        private static string Token(User user, ZenviNixLoginClass loginClass)
        {
            return ZenviNixLoginToken.Encrypt(new ZenviNixLoginToken
            {
                LoginName = user.Email,
                LoginClass = loginClass,
                LoginEmailAddress = user.Email,
                ExpiryDate = DateTime.Now.AddHours(8),
                Drives = user.Drives
            });
        }

        private static void Answer(HttpListenerContext context, HttpStatusCode status, object body)
        {
            context.Response.StatusCode = (int)status;
            var bytes = Encoding.UTF8.GetBytes(body == null ? "" : JsonConvert.SerializeObject(body));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose() => _Listener.Close();

        /// <summary>SignIn.exe [users file] [prefix]: serves until it is stopped.</summary>
        public static void Main(string[] args)
        {
            string usersFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "users.json");
            string prefix = args.Length > 1 ? args[1] : "http://127.0.0.1:5080/";
            using (new SignInServer(usersFile, prefix))
            {
                Console.WriteLine("Sign-in stand-in at " + prefix + " for the users of " + usersFile);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
