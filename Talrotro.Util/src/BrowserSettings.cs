/*
 * Points the WinINet proxy at a local port read from SmartHost, and tells from the registry UUID
 * whether the terminal is offline.
 */
using Talrotro.SmartClient.RemoteServices;
using NLog;
using System;
using System.Runtime.InteropServices;

namespace Talrotro.Util
{
    public class BrowserSettings
    {
        private struct INTERNET_PROXY_INFO
        {
            public int dwAccessType;

            public IntPtr proxy;

            public IntPtr proxyBypass;
        }

        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

        private const string OFFLINE_UUID = "4294967295";

        [DllImport("wininet.dll", EntryPoint = "InternetSetOption", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr hInternet, int dwOption, IntPtr lpBuffer, int lpdwBufferLength);

        public static int RefreshIESettings()
        {
            int port = SmartHost.ProxyUrls.HFN.Port;
            if (port == 0)
            {
                LOGGER.Warn("HFN proxy port not available");
            }
            else
            {
                RefreshIESettings("http://127.0.0.1:" + port);
            }
            return port;
        }

        private static void RefreshIESettings(string strProxy)
        {
            INTERNET_PROXY_INFO proxyInfo = default(INTERNET_PROXY_INFO);
            proxyInfo.dwAccessType = 3;
            proxyInfo.proxy = Marshal.StringToHGlobalAnsi(strProxy);
            proxyInfo.proxyBypass = Marshal.StringToHGlobalAnsi("local");
            // The struct carries pointers to ANSI copies of both strings; it is copied into a
            // buffer of its marshalled size, passed to InternetSetOption with a zero handle, then
            // freed.
            IntPtr buffer = Marshal.AllocCoTaskMem(Marshal.SizeOf(proxyInfo));
            Marshal.StructureToPtr(proxyInfo, buffer, fDeleteOld: true);
            InternetSetOption(IntPtr.Zero, 38, buffer, Marshal.SizeOf(proxyInfo));
            Marshal.FreeCoTaskMem(buffer);
        }

        public static bool IsTerminalOffline()
        {
            // Only an exact string match with OFFLINE_UUID counts as offline.
            return RegistrySettings.UUID.Value == OFFLINE_UUID;
        }
    }
}
