/*
 * Reports whether the current process has loaded a module whose file path contains clrhosting2,
 * ignoring case. It walks the process's module list and disposes each module, and the process
 * itself, after use.
 */
using System.Diagnostics;

namespace Talrotro.Util
{
    public class DotnetFramework
    {
        public static bool IsRunningDotnet20()
        {
            bool dotNet20 = false;

            Process proc = Process.GetCurrentProcess();
            using (proc)
            {
                ProcessModuleCollection modules = proc.Modules;
                int moduleCount = modules.Count;
                for (int i = 0; i < moduleCount; i++)
                {
                    ProcessModule module = modules[i];
                    using (module)
                    {
                        dotNet20 = module.FileName.ToLower().Contains(@"clrhosting2");
                        // The flag is overwritten for each module, so breaking here is what keeps
                        // a true result.
                        if (dotNet20)
                        {
                            break;
                        }
                    }
                }
            }
            return dotNet20;
        }
    }
}
