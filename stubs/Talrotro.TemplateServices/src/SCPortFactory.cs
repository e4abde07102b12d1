// Stand-in for the SmartClient interface's port lookup (Talrotro.SCIF): the local port of the SmartClient
// web services, from the setting TALROTRO_SC_PORT (default 8290).
using System;

namespace Talrotro.SCIF
{
    public class SCPortFactory
    {
        public int Value { get; private set; }

        public static SCPortFactory Factory()
        {
            int port;
            return new SCPortFactory { Value = int.TryParse(Environment.GetEnvironmentVariable("TALROTRO_SC_PORT"), out port) ? port : 8290 };
        }
    }
}
