/*
 * Declares the native entry points the loader code needs: kernel32 functions to load and free a
 * library and to find an export in it, plus two delegate types describing creation functions
 * reached through GetProcAddress. Both delegates send the path as an ANSI string and each GUID as
 * a pointer to the struct, and they pass the created object back as a COM interface through an
 * in/out reference.
 */
using System;
using System.Runtime.InteropServices;

namespace Talrotro.Util
{
   public class PInvoke
   {

      // This creates a custom delegate for the C function
      public delegate int ApiCoCreateInstance([MarshalAs(UnmanagedType.LPStr)] string lpszFilePathName,
                  [MarshalAs(UnmanagedType.LPStruct), In]Guid rclsid,
                  [MarshalAs(UnmanagedType.LPStruct), In]Guid riid,
                  [MarshalAs(UnmanagedType.Interface), In, Out]ref object lpvoid
                 );
      /// <summary>
      /// Has the same signature as ApiCoCreateInstance. The separate type matches the differently
      /// named export that LoadDllExplicit looks up.
      /// </summary>
      public delegate int BlpCoCreateInstance([MarshalAs(UnmanagedType.LPStr)] string lpszFilePathName,
                  [MarshalAs(UnmanagedType.LPStruct), In]Guid rclsid,
                  [MarshalAs(UnmanagedType.LPStruct), In]Guid riid,
                  [MarshalAs(UnmanagedType.Interface), In, Out]ref object lpvoid
                 );

      // P/invoke C
      [DllImport("kernel32.dll", SetLastError = true)]
      public static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)]string lpLibFileName);
      [DllImport("kernel32.dll", SetLastError = true)]
      public static extern IntPtr LoadLibraryEx([MarshalAs(UnmanagedType.LPStr)]string lpLibFileName, IntPtr hFile, uint dwFlags);
      [DllImport("kernel32.dll", SetLastError = true)]
      public static extern IntPtr GetProcAddress(IntPtr hModule, [MarshalAs(UnmanagedType.LPStr)]string lpProcName);
      /// <summary>
      /// SetLastError is not set here, so Marshal.GetLastWin32Error after this call does not
      /// describe its result.
      /// </summary>
      [DllImport("kernel32.dll")]
      public static extern bool FreeLibrary(IntPtr hModule);
   }
}
