using System.Runtime.InteropServices;
using NLog;

namespace Talrotro.Util
{
    public static class COMMarshaller
    {
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Releases until the count reaches zero, so obj cannot be used afterwards. A negative
        /// count is logged and also ends the loop.
        /// Objects that are not COM objects (the in-process stand-ins) hold no count and are left alone.
        /// </summary>
        public static void ReleaseObject(object obj)
        {
            if (obj != null && Marshal.IsComObject(obj))
            {
                int count = 0;
                do
                {
                    count = Marshal.ReleaseComObject(obj);
                    if (count < 0)
                    {
                        LOGGER.Warn("Excel reference count was negative");
                    }
                } while (count > 0);
                //marshal.finalreleasecomobject doest always work perhaps the
                //reference to com object is captured somewhere in the calling code
                //hence clean up ourselves.
            }
        }
    }
}
