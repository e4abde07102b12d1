/*
 * Keeps objects built at run time in one process-wide concurrent dictionary keyed by string, so
 * any thread can read, store or drop an entry without its own locking.
 */
using System.Collections.Concurrent;

namespace Talrotro.OfficeTools.LinkManagerUI.Utils
{
    /// <summary>
    /// Images built at run time (thumbnails), kept by file path; null when absent.
    /// </summary>
    public static class RuntimeResourceCache
    {
        private static readonly ConcurrentDictionary<string, object> Resources = new ConcurrentDictionary<string, object>();

        public static object GetResource(string key)
        {
            object value;
            // A missing key and a stored null both give null, so callers cannot tell them apart.
            return Resources.TryGetValue(key, out value) ? value : null;
        }

        public static void SetResource(string key, object value)
        {
            Resources[key] = value;
        }

        public static void RemoveResource(string key)
        {
            object value;
            Resources.TryRemove(key, out value);
        }
    }
}
