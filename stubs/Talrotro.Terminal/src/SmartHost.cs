// Stand-in for the SmartClient's remote services (the terminal's UI host), which these machines lack. The proxy
// address comes from the setting TALROTRO_HFN_PROXY (for example http://127.0.0.1:8500/); unset, its port is 0.
using System;

namespace Talrotro.SmartClient.RemoteServices
{
    public static partial class SmartHost
    {
        public static class ProxyUrls
        {
            public static Uri HFN
            {
                get
                {
                    string url = Environment.GetEnvironmentVariable("TALROTRO_HFN_PROXY");
                    return new Uri(string.IsNullOrEmpty(url) ? "http://127.0.0.1:0/" : url);
                }
            }
        }
    }
}
