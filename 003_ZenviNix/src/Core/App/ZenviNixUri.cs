using System;

namespace ZenviNix.Core.App
{
    /// <summary>
    /// Represents the base URIs for the API of a given ZenviNix Login environment.
    /// </summary>
    public class ZenviNixUri
    {
        private ZenviNixLoginEnvironment _Env;

        public ZenviNixUri(ZenviNixLoginEnvironment env)
        {
            _Env = env;
        }

        /// <summary>
        /// Gets the Data Sync (Public) URI for the current ZenviNixLoginEnvironment
        /// </summary>
        public Uri DataSyncPublic
        {
            get
            {
                // The DataSyncPublic app setting points the sign-in at another server, such as a stand-in on this machine.
                var setting = System.Configuration.ConfigurationManager.AppSettings["DataSyncPublic"];
                if (!string.IsNullOrEmpty(setting))
                    return new Uri(setting);
                switch (_Env)
                {
                    case ZenviNixLoginEnvironment.Beta: return new Uri("https://beta-ds.service.example/");
                    case ZenviNixLoginEnvironment.Beta2: return new Uri("https://beta2-ds.service.example/");
                    case ZenviNixLoginEnvironment.Acpt: return new Uri("https://ext-acpt-ds.service.example/");
                    default: return new Uri("https://ds.service.example/");
                }
            }
        }
    }
}
