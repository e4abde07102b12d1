/*
 * Publishes and finds objects by name in the COM Running Object Table through ole32, and keeps an
 * in-process table instead when the platform is not Win32NT. Each key becomes an item moniker, and
 * AddObject returns an int cookie that RemoveObject needs later. The Rent methods fetch an Office
 * application by key and fall back to the active instance for a ProgID when that lookup throws
 * COMException. They then run the caller's action and release the reference. LocalTable.Get throws
 * COMException for a missing key, so the same fallback works on both paths.
 */
using System.Collections;
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Office.Interop.Excel;

namespace Talrotro.Util
{
    public static class RunningTableUtil
    {
        /// <summary>
        /// Passed to Register so the table keeps a strong reference that holds the object alive
        /// until the cookie is revoked.
        /// </summary>
        private const int ROTFLAGS_REGISTRATIONKEEPSALIVE = 0x1;
 
        [DllImport("ole32.dll")]
        private static extern int GetRunningObjectTable(UInt32 reserved, out IRunningObjectTable pprot);
 
        [DllImport("ole32.dll")]
        private static extern int CreateItemMoniker([MarshalAs(UnmanagedType.LPWStr)] string lpszDelim,
          [MarshalAs(UnmanagedType.LPWStr)] string lpszItem, out IMoniker ppmk);

        [DllImport("ole32.dll")]
        private static extern int CreateBindCtx(int reserved, out IBindCtx ppbc);
 
        /// <summary>
        /// Keep the returned cookie, because RemoveObject needs it to unregister.
        /// </summary>
        public static int AddObject(string monikerKey, object obj)
        {
            if (!HasOle32) return LocalTable.Add(monikerKey, obj);

            IRunningObjectTable runningObjectTable;
            // Check turns a failing HRESULT into an exception, so the code below runs only with a
            // valid table and moniker.
            Check(GetRunningObjectTable(0, out runningObjectTable));

            IMoniker moniker;
            Check(CreateItemMoniker(null, monikerKey, out moniker));

            return runningObjectTable.Register(ROTFLAGS_REGISTRATIONKEEPSALIVE, obj, moniker);
        }

        public static void RemoveObject(int cookie)
        {
            if (!HasOle32) { LocalTable.Remove(cookie); return; }

            IRunningObjectTable runningObjectTable;
            Check(GetRunningObjectTable(0, out runningObjectTable));
            runningObjectTable.Revoke(cookie);
        }
 
        /// <summary>
        /// Throws COMException when nothing is registered under the key. The Rent methods depend on
        /// that exception to start their fallback.
        /// </summary>
        public static object GetObject(string monikerKey)
        {
            if (!HasOle32) return LocalTable.Get(monikerKey);

            IRunningObjectTable runningObjectTable;
            Check(GetRunningObjectTable(0, out runningObjectTable));

            IMoniker moniker;
            Check(CreateItemMoniker(null, monikerKey, out moniker));

            object obj;
            Check(runningObjectTable.GetObject(moniker, out obj));

            return obj;
        }
 
        /// <summary>
        /// Returns a new Hashtable keyed by display name, which for an item moniker is "!" + key.
        /// The filter is a case-sensitive substring match, and null or empty matches every entry.
        /// Example: after AddObject("Book1", x), the filter "Book" gives { "!Book1": x }.
        /// </summary>
        public static Hashtable GetObjects(string monikerFilter = null)
        {
            var dict = new Hashtable();
            if (!HasOle32) return LocalTable.Find(monikerFilter);
            // A zero pointer means the fetched count is not written back. The loop relies on Next
            // returning 0 only while it delivered a moniker and another code once the enumeration
            // ends.
            var numFetched = IntPtr.Zero;
            IRunningObjectTable runningObjectTable;
            IEnumMoniker monikerEnumerator;
            var monikers = new IMoniker[1];
 
            GetRunningObjectTable(0, out runningObjectTable);
            runningObjectTable.EnumRunning(out monikerEnumerator);
            monikerEnumerator.Reset();
 
            int code = 0;
            code = monikerEnumerator.Next(1, monikers, numFetched);
            while (code == 0)
            {
                IBindCtx ctx;
                // GetDisplayName needs a bind context, and a new one is made for each moniker.
                CreateBindCtx(0, out ctx);
 
                string displayName;
                monikers[0].GetDisplayName(ctx, null, out displayName);
 
                object comObject;
                runningObjectTable.GetObject(monikers[0], out comObject);

                // Entries with the same display name overwrite each other, so only the last one
                // enumerated is kept.
                if (monikerFilter == null || monikerFilter.Length == 0 || displayName.IndexOf(monikerFilter) != -1)
                    dict[displayName] = comObject;

                code = monikerEnumerator.Next(1, monikers, numFetched);
            }

            return dict;
        }

        /// <summary>
        /// Here cookie is a moniker key string, not the int cookie returned by AddObject. A failed
        /// cast, or GetActiveObject finding no running instance, throws to the caller.
        /// ReleaseObject drops every reference count, so action must not keep oA for later use.
        /// </summary>
        public static void RentOfficeApplicationInstance<OfficeApp_T>(string cookie, string progID, Action<OfficeApp_T> action)
        {
            OfficeApp_T oA = default(OfficeApp_T);
            try
            {
                //first try to get our thisAddIn object for this assembly by moniker cookie
                oA = (OfficeApp_T)RunningTableUtil.GetObject(cookie);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                //if that fails, try to get an Application running that we can cast to our dll Application
                //that will result in the default instance being one of our running Application objects via COM Interop
                oA = (OfficeApp_T)Marshal.GetActiveObject(progID);
            }

            // The action runs outside the lookup try block, so its COMExceptions are not taken as
            // lookup failures. They reach the caller after the release in finally.
            try
            {
                action(oA);
            }
            finally
            {
                COMMarshaller.ReleaseObject(oA);
            }
        }

        /// <summary>
        /// Works like RentOfficeApplicationInstance, fixed to Excel's Application type and the
        /// "Excel.Application" ProgID, and releases through Excel.ExcelUtil.Release instead.
        /// </summary>
        public static void RentExcelInstance(string cookie, Action<Microsoft.Office.Interop.Excel.Application> action)
        {
            Microsoft.Office.Interop.Excel.Application oA = null;
            try
            {
                //first try to get our thisAddIn object for this assembly by moniker cookie
                oA = (Microsoft.Office.Interop.Excel.Application)RunningTableUtil.GetObject(cookie);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                //if that fails, try to get an Application running that we can cast to our dll Application
                //that will result in the default instance being one of our running Application objects via COM Interop
                oA = (Microsoft.Office.Interop.Excel.Application)Marshal.GetActiveObject("Excel.Application");
            }

            try
            {
                action(oA);
            }
            finally
            {
                Excel.ExcelUtil.Release(ref oA);
            }
        }

        /// <summary>
        /// ThrowExceptionForHR returns normally for success codes (zero or positive) and throws a
        /// matching exception for failure codes.
        /// </summary>
        private static void Check(int hr)
        {
            Marshal.ThrowExceptionForHR(hr);
        }

        /// <summary>
        /// Where there is no ole32 (Mono off Windows) the table is kept inside this process, under the item
        /// moniker's display name ("!" + key).
        /// </summary>
        private static readonly bool HasOle32 = Environment.OSVersion.Platform == PlatformID.Win32NT;

        /// <summary>
        /// Entries maps an int cookie to a DictionaryEntry of display name and object. Locking
        /// Entries guards both the map and the cookie counter.
        /// </summary>
        private static class LocalTable
        {
            private static readonly Hashtable Entries = new Hashtable();
            /// <summary>
            /// Starts at 0, so the first cookie is 1. Each Add takes the next number, and a cookie
            /// is never handed out again.
            /// </summary>
            private static int _lastCookie;

            public static int Add(string monikerKey, object obj)
            {
                // Example: on an empty table, Add("Book1", x) stores Entries[1] = ("!Book1", x)
                // and returns 1. Adding the same key again stores a second entry under cookie 2.
                lock (Entries) { Entries[++_lastCookie] = new DictionaryEntry("!" + monikerKey, obj); return _lastCookie; }
            }

            public static void Remove(int cookie)
            {
                lock (Entries) Entries.Remove(cookie);
            }

            /// <summary>
            /// Scans every entry through Find(null), then looks up the exact display name. It
            /// throws the same exception type a failed ROT lookup gives, so callers that catch
            /// COMException behave alike on both paths.
            /// </summary>
            public static object Get(string monikerKey)
            {
                Hashtable found = Find(null);
                if (!found.ContainsKey("!" + monikerKey))
                    throw new COMException("Operation unavailable", Excel.ExcelUtil.EXCEL_MK_E_UNAVAILABLE);
                return found["!" + monikerKey];
            }

            /// <summary>
            /// Returns a snapshot built under the lock, so callers can enumerate it without holding
            /// the lock. When names repeat, which entry wins depends on Hashtable enumeration
            /// order, not on insertion order.
            /// </summary>
            public static Hashtable Find(string monikerFilter)
            {
                var dict = new Hashtable();
                lock (Entries)
                    foreach (DictionaryEntry entry in Entries.Values)
                        if (string.IsNullOrEmpty(monikerFilter) || ((string)entry.Key).IndexOf(monikerFilter) != -1)
                            dict[entry.Key] = entry.Value;
                return dict;
            }
        }
    }
}
