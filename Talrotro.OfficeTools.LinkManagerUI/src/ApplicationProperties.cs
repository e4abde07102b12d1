using System.Collections.Concurrent;

namespace Talrotro.OfficeTools.LinkManagerUI
{
    /// <summary>
    /// Settings shared across the link manager: the host's initialization parameters and flags such
    /// as InProcessOfQuitting.
    /// </summary>
    public static class ApplicationProperties
    {
        public static readonly ConcurrentDictionary<string, object> GlobalProperties = new ConcurrentDictionary<string, object>();
    }
}
