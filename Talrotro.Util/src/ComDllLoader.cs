/*
 * Creates a COM object of type T by loading a native loader library, finding an exported creation
 * function in it and calling that function through a delegate with a DLL name or path, a class id
 * and an interface id. LoadDll looks for the loader next to the assembly holding this code, then
 * under the folder in RegistrySettings.CurrentPathName. LoadDllExplicit looks only in the folder
 * it is given and passes the target DLL's full path. After the loader path is built, both methods
 * log a warning and return default(T) on failure instead of throwing, and both release the loader
 * handle in finally.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using NLog;

namespace Talrotro.Util
{
    public static class ComDllLoader<T>
    {
        /// <summary>
        /// The leading separator lets this be appended straight to a folder path that has no
        /// trailing separator, e.g. "dir" + this gives "dir\bbloader.dll".
        /// </summary>
        private static string bbloader = @"\bbloader.dll";
        private static readonly Logger LOGGER = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// dllName goes to the native function unchanged. The result is default(T), which is null
        /// for reference types, when loading, lookup, creation or the cast to T fails.
        /// </summary>
        public static T LoadDll(string dllName, 
           Guid CLSID, Guid IID)
        {

            T resultObj = default(T);
            object comLoadedObj = null;
            // Starts at zero so the finally block frees only a handle that was really loaded.
            IntPtr dllHandle = new IntPtr(0);
            int err = 0;
            IntPtr _pFunctionCoCreateInstance;

            // This is the folder of the assembly containing this code, which need not be the
            // folder of the process executable.
            string myExeLocation = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            //Path of Bbloader.dll in the folder containing dataProvider
            string BbLoaderPath = myExeLocation + bbloader;
            try
            {
                //LoadLibrary in C# tries to load bbloader.dll from dataprovider Folder. 
                //If bbloader.dll doesnt exists in dataprovider folder LoadLibrary fails. 
                dllHandle = PInvoke.LoadLibrary(BbLoaderPath);
                // A zero handle means the first load failed. The same file name is then tried
                // under the folder read from the registry setting.
                if (dllHandle == IntPtr.Zero)
                {
                    //This time the LoadLibrary tries to load bbloader from blpapi/pyapi folder. 
                    err = Marshal.GetLastWin32Error();
                    // Joined by plain concatenation, so the stored folder is expected to have no
                    // trailing separator.
                    BbLoaderPath = RegistrySettings.CurrentPathName.Value + bbloader;
                    dllHandle = PInvoke.LoadLibrary(BbLoaderPath);
                }
                if (dllHandle != IntPtr.Zero)
                {
                    // GetProcAddress matches the export name exactly, including case.
                    _pFunctionCoCreateInstance = PInvoke.GetProcAddress(dllHandle, "APICoCreateInstance");
                    if (_pFunctionCoCreateInstance != IntPtr.Zero)
                    {
                        // Wraps the raw function pointer in a callable delegate. The delegate's
                        // declared signature controls how the path, GUIDs and result object are
                        // marshalled.
                        PInvoke.ApiCoCreateInstance ApiCoCreateInstance = (PInvoke.ApiCoCreateInstance)Marshal.GetDelegateForFunctionPointer(_pFunctionCoCreateInstance, typeof(PInvoke.ApiCoCreateInstance));
                        // The native return code is not read. Success is judged only by whether
                        // comLoadedObj comes back as a T.
                        ApiCoCreateInstance(dllName, CLSID, IID, ref comLoadedObj);
                        // A null result or a COM object that does not cast to T is dropped with a
                        // warning, leaving resultObj as default(T).
                        if (comLoadedObj != null && comLoadedObj is T)
                        { 
                            resultObj = ((T)comLoadedObj); 
                        }
                        else
                        {
                            LOGGER.Warn(string.Format("Failed to get object Instance from {0}.", dllName));
                        }
                    }
                    else
                    {
                        err = Marshal.GetLastWin32Error();
                        LOGGER.Warn("Failed to get BlpCoCreateInstance function address with error : " + err.ToString());
                    }
                }
                else
                {
                    // Reached only when both load attempts failed, so this is the error from the
                    // second one.
                    err = Marshal.GetLastWin32Error();
                    LOGGER.Warn("Failed to load BbLoader with error : " + err.ToString());
                }
            }
            catch(Exception e)
            {
                LOGGER.Warn("Exception throwns while generating OrderManager Instance using bbloader.", e);
            }
            finally
            {
               // Runs on every path, including after a caught exception, so the loader module
               // reference taken here is always given back.
               if (dllHandle != IntPtr.Zero)    
                  PInvoke.FreeLibrary(dllHandle);
            }

            return resultObj;
        }

        /// <summary>
        /// rootPath must not be null, because the TrimEnd below runs outside the try block and its
        /// exception would reach the caller. Both the loader and dllNameAndExtension are expected
        /// in that folder.
        /// </summary>
        public static T LoadDllExplicit(string rootPath, string dllNameAndExtension, Guid CLSID, Guid IID)
        {
            T resultObj = default(T);
            object comLoadedObj = null;
            IntPtr dllHandle = new IntPtr(0);
            int err = 0;
            IntPtr _pFunctionCoCreateInstance;
            // Trailing separators are removed so exactly one is added when joining, e.g. "dir\"
            // becomes "dir", then "dir\bbloader.dll".
            rootPath = rootPath.TrimEnd(Path.DirectorySeparatorChar);

            string BbLoaderPath = rootPath + Path.DirectorySeparatorChar + "bbloader.dll";
            try
            {
                dllHandle = PInvoke.LoadLibrary(BbLoaderPath);
                if (dllHandle != IntPtr.Zero)
                {
                    // This method looks up a different export name than LoadDll and uses the
                    // matching delegate type.
                    _pFunctionCoCreateInstance = PInvoke.GetProcAddress(dllHandle, "BlpCoCreateInstance");
                    if (_pFunctionCoCreateInstance != IntPtr.Zero)
                    {
                        PInvoke.BlpCoCreateInstance BlpCoCreateInstance = (PInvoke.BlpCoCreateInstance)Marshal.GetDelegateForFunctionPointer(_pFunctionCoCreateInstance, typeof(PInvoke.BlpCoCreateInstance));
                        // The native function gets the full path of the target DLL, not just its
                        // name as in LoadDll.
                        string assemblyName = rootPath + Path.DirectorySeparatorChar + dllNameAndExtension;
                        BlpCoCreateInstance(assemblyName, CLSID, IID, ref comLoadedObj);
                        if (comLoadedObj != null && comLoadedObj is T)
                        {
                            resultObj = ((T)comLoadedObj);
                        }
                        else
                        {
                            LOGGER.Warn(string.Format("Failed to get object Instance from {0}.", assemblyName));
                        }
                    }
                    else
                    {
                        err = Marshal.GetLastWin32Error();
                        LOGGER.Warn("Failed to get BlpCoCreateInstance function address with error : " + err.ToString());
                    }
                }
                else
                {
                    err = Marshal.GetLastWin32Error();
                    LOGGER.Warn("Failed to load BbLoader with error : " + err.ToString());
                }
            }
            catch (Exception e)
            {
                LOGGER.Warn("Exception throwns while generating OrderManager Instance using bbloader.", e);
            }
            finally
            {
                if (dllHandle != IntPtr.Zero)
                    PInvoke.FreeLibrary(dllHandle);
            }

            return resultObj;
        }

    }
}
