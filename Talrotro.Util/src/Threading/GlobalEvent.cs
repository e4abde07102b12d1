using System;
using System.Runtime.InteropServices;
using System.Security.AccessControl;

namespace Talrotro.Util.Threading
{
    public class GlobalEvent
    {
        /// <summary>
        /// Returns the thread to the ready state after the specified number of 
        /// milliseconds have elapsed
        /// </summary>
        /// <param name="hHandle">Handle to the event to be waited on</param>
        /// <param name="dwMilliseconds">Time until abandoning the wait</param>
        /// <returns>WAIT_OBJECT_0 if a signal was received, otherwise WAIT_TIMEOUT,
        /// WAIT_ABANDONED, or WAIT_FAILED.  Use GetLastError() to determine the cause
        /// of the failure, if the return value is WAIT_FAILED</returns>
        [DllImport("kernel32.dll", SetLastError=true)]
        public static extern UInt32 WaitForSingleObject(IntPtr hHandle, UInt32 dwMilliseconds);
        
        /// <summary>
        /// Creates a global (system) event, meaning that 
        /// the processes of all users can share it
        /// </summary>
        /// <param name="lpEventAttributes">Security attributes.  Set to null to allow access
        /// for the local user only, otherwise set to a pointer to SECURITY_ATTRIBUTES</param>
        /// <param name="bManualReset">True for manual reset, false for auto-reset
        /// (not much point in auto reset for cross-process)</param>
        /// <param name="bInitialState">Initial state of event - true signaled, false not</param>
        /// <param name="lpName">Name of the event - note, to get the processes of 
        /// all users to recognize this, you should prefix the name with "Global\"</param>
        [DllImport("kernel32.dll")]
        private static extern IntPtr CreateEvent(
            IntPtr lpEventAttributes,
            bool bManualReset,
            bool bInitialState,
            string lpName);

        private struct SECURITY_DESCRIPTOR
        {
            public byte revision;
            public byte size;
            public short control;
            public IntPtr owner;
            public IntPtr group;
            public IntPtr sacl;
            public IntPtr dacl;
        }

        private struct SECURITY_ATTRIBUTES
        {
            public int nLength;
            public IntPtr lpSecurityDescriptor;
            public int bInheritHandle;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool SetSecurityDescriptorDacl(
            ref SECURITY_DESCRIPTOR securityDescriptor, 
            bool daclPresent,
            IntPtr dacl, 
            bool daclDefaulted);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool InitializeSecurityDescriptor(
            out SECURITY_DESCRIPTOR securityDescriptor, 
            uint dwRevision);

        public static IntPtr CreateGlobalEvent(string name)
        {
            // see http://msdn.microsoft.com/library/default.asp?url=/library/en-us/secauthz/security/creating_a_dacl.asp

            SECURITY_DESCRIPTOR sd;
            InitializeSecurityDescriptor(out sd,
            1); // revision of security descriptor

            // Everyone may wait on, set and reset the event (SYNCHRONIZE | EVENT_MODIFY_STATE), so the
            // processes of all users can share it; only the system and administrators get full access.
            RawAcl dacl = new RawSecurityDescriptor("D:(A;;0x1F0003;;;SY)(A;;0x1F0003;;;BA)(A;;0x100002;;;WD)").DiscretionaryAcl;
            byte[] daclBytes = new byte[dacl.BinaryLength];
            dacl.GetBinaryForm(daclBytes, 0);
            IntPtr pDacl = Marshal.AllocCoTaskMem(daclBytes.Length);
            Marshal.Copy(daclBytes, 0, pDacl, daclBytes.Length);

            SetSecurityDescriptorDacl(ref sd,
                true,        // daclPresent flag
                pDacl,       // the dacl above
                false);

            // initialize the security descriptor
            IntPtr pSD = new IntPtr(0);
            pSD = Marshal.AllocCoTaskMem(Marshal.SizeOf(sd));
            Marshal.StructureToPtr(sd, pSD, false);

            // initialize the object attributes
            SECURITY_ATTRIBUTES sa = new SECURITY_ATTRIBUTES();
            sa.nLength = Marshal.SizeOf(sa);
            sa.bInheritHandle = 0; //false
            sa.lpSecurityDescriptor = pSD;

            IntPtr pSA = new IntPtr(0);
            pSA = Marshal.AllocCoTaskMem(Marshal.SizeOf(sa));
            Marshal.StructureToPtr(sa, pSA, false);

            return CreateEvent(pSA, true, false, string.Format(@"Global\{0}", name));
        }

        public const UInt32 WAIT_OBJECT_0 = 0x00000000;
        public const UInt32 INFINITE = 0xFFFFFFFF;
    }
}
