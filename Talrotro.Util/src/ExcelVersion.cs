using System;
using System.IO;

namespace Talrotro.Util
{
    public class ExcelVersion
    {
        /// <summary>
        /// This is ProgramFiles with any "(x86)" suffix cut off, so that both the 32 and the 64 bit
        /// folders get checked.
        /// </summary>
        private static readonly string ProgramFilesPath = GetProgramFilesPath();
        private static readonly string ProgramFilesX86Path = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);

        /// <summary>
        /// Used to retrieve the path of the "Program Files" (no X86) folder...
        /// </summary>
        /// <returns>The path of the "program files" folder on this machine</returns>
        private static string GetProgramFilesPath()
        {
            // A 32 bit process is given the x86 folder here, e.g. C:\Program Files (x86) is cut
            // back to C:\Program Files.
            string programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            if (programFilesPath.Length > 0)
            {
                int result = programFilesPath.IndexOf("(x86)");
                if (result != -1)
                {
                    programFilesPath = programFilesPath.Substring(0, result).Trim();
                }
            }

            return programFilesPath;
        }

        /// <summary>
        /// Checks for the following versions of Excel:
        /// Excel 2003
        /// Excel XP (2002), 
        /// Excel 2000, 
        /// Excel 97, 
        /// Excel 95
        /// </summary>
        public static bool CheckIfHasExcelThatsLessThan2007Plus() {
            // True if any version before 2007 is found. The checks stop at the first hit.
            return (
                ExcelVersion.IsExcelVersionPresent(XLVersionInfo.XLVersionId.XL_2003) ||
                ExcelVersion.IsExcelVersionPresent(XLVersionInfo.XLVersionId.XL_XP) ||
                ExcelVersion.IsExcelVersionPresent(XLVersionInfo.XLVersionId.XL_2000) ||
                ExcelVersion.IsExcelVersionPresent(XLVersionInfo.XLVersionId.XL_97) ||
                ExcelVersion.IsExcelVersionPresent(XLVersionInfo.XLVersionId.XL_95)
           );
        }

        /// <summary>
        /// True if any version from 2007 to 2016 is found.
        /// </summary>
        public static bool CheckIfHasExcelThats2007Plus()
        {
            return (
                ExcelVersion.IsExcelVersionPresent(XLVersionInfo.XLVersionId.XL_2016) ||
                ExcelVersion.IsExcelVersionPresent(XLVersionInfo.XLVersionId.XL_2013) ||
                ExcelVersion.IsExcelVersionPresent(XLVersionInfo.XLVersionId.XL_2010) ||
                ExcelVersion.IsExcelVersionPresent(XLVersionInfo.XLVersionId.XL_2007)
           );
        }

        /// <summary>
        /// Checks to see if the specified version of Excel is installed
        /// </summary>
        /// <param name="xlVersionId">What version are you curious about?</param>
        /// <returns>True if that version is "functional", otherwise false</returns>
        public static bool IsExcelVersionPresent(XLVersionInfo.XLVersionId xlVersionId)
        {
            // Throws KeyNotFoundException for an id missing from VersionInfo. A version counts as
            // present only if its ProgID key has a non-empty value and a file check below
            // succeeds.
            XLVersionInfo versionInfo = XLVersionInfo.VersionInfo[xlVersionId];
            
            //
            //  Excel Automation is discussed at greater length at the following pages:
            //
            //  http://support.microsoft.com/kb/302902
            //  http://msdn.microsoft.com/en-us/library/aa168219.aspx
            //  http://stackoverflow.com/questions/8385205/connect-to-the-newest-excel-version-from-net
            //

            ISetting<string> executablePath = new PersistentSettingRegistry<string>(
                new TalrotroRegistryKey<HKeyClassesRoot>(versionInfo.RegKey, false),
                subKeyName: "",
                defaultValue: ""
            );
            //
            //  Follow the ProgID, then check to see if the executable is present
            //
            if (! String.IsNullOrEmpty(executablePath.Value))
            {
                //
                //  Look for the actual Excel binary first,
                //  then fall back to the HKEY_CLASSES_ROOT\TypeLib paths, trying each bit depth
                //

                if (CheckProgramFilesPath(ProgramFilesX86Path, ref versionInfo)) //try looking first in 32 bit version of program files
                    return true;

                // Any folder hit returns true, so this order only decides which check is tried
                // first.
                if (CheckProgramFilesPath(ProgramFilesPath, ref versionInfo)) // looking in the 64 bit version of program files
                    return true;

                // old check of inroot folder
                if (CheckProgramFilesPath(ProgramFilesX86Path, ref versionInfo, true)) //try looking first in 32 bit version of program files
                    return true;

                if (CheckProgramFilesPath(ProgramFilesPath, ref versionInfo, true)) // looking in the 64 bit version of program files
                    return true;

                //
                //  CLSID_Excel 00020813-0000-0000-C000-000000000046
                //  1.9  This is Excel 2016
                //	1.8	 This is Excel 2013.
                //	1.7	 This is Excel 2010.
                //	1.6	 This is Excel 2007.
                //	1.5	 This is Excel 2003.
                //
                var excelLocations = new string[] { "win32", "win64" };
                // Only the first bit depth with a non-empty TypeLib value is used. If win32 names
                // a missing file, win64 is not tried and the result is false.
                for(int i=0; i<excelLocations.Length; i++)
                {
                    var bitArchitecture = excelLocations[i];
                    // For Excel 2016 the key is
                    // TypeLib\{00020813-0000-0000-C000-000000000046}\1.9\0\win32, then the same
                    // with win64.
                    executablePath = new PersistentSettingRegistry<string>(
                        new TalrotroRegistryKey<HKeyClassesRoot>(@"TypeLib\{00020813-0000-0000-C000-000000000046}\" + versionInfo.DefaultRegistryVersionString +@"\0\"+ bitArchitecture, false),
                        subKeyName: "",
                        defaultValue: ""
                    );
                    if (!String.IsNullOrEmpty(executablePath.Value))
                        return File.Exists(executablePath.Value);
                }
            }

            return false; //dont have it...
        }

        private static bool CheckProgramFilesPath(string programFilesPath, ref XLVersionInfo versionInfo, bool inRoot = false)
        {
            // An empty folder path is replaced by a fixed root, so the result is never relative to
            // the working directory.
            string containingPath = Path.Combine(programFilesPath.Length > 0 ? programFilesPath : "c:\\unknown", "Microsoft Office");
            if (inRoot)
            {
                // With inRoot the version number moves into the folder name, e.g. Microsoft Office
                // 16\root.
                containingPath = Path.Combine(containingPath + " " + versionInfo.DefaultVersionString, "root");
            }

            // For Excel 2016 under C:\Program Files this gives C:\Program Files\Microsoft
            // Office\Office16\excel.exe, or C:\Program Files\Microsoft Office
            // 16\root\Office16\excel.exe with inRoot.
            string execName = Path.Combine(containingPath, "Office" + versionInfo.DefaultVersionString, "excel.exe");
            return File.Exists(execName);
        }
    }


    public class XLVersionInfo
    {
        /// <summary>
        /// The default excel version
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The key name on the registry
        /// </summary>
        /// <remarks>Represents Excel ProgID's</remarks>
        /// <see cref="http://msdn.microsoft.com/en-us/library/130a73h5.aspx"/>
        public string RegKey { get; }

        /// <summary>
        /// The version string used for excel
        /// </summary>
        public string DefaultVersionString { get; }
        /// <summary>
        /// This is the TypeLib version segment. It is empty for versions before 2003, and their
        /// TypeLib key then has an empty segment.
        /// </summary>
        public string DefaultRegistryVersionString { get; }

        private XLVersionInfo(string name, string regKey, string defaultVersionString, string defaultRegistryVersionString="")
        {
            Name = name;
            RegKey = regKey;
            DefaultVersionString = defaultVersionString;
            DefaultRegistryVersionString = defaultRegistryVersionString;
        }

        /// <summary>
        /// VersionInfo needs an entry for every member. DefaultVersionString feeds the OfficeNN
        /// folder name, and DefaultRegistryVersionString feeds the TypeLib key.
        /// </summary>
        public enum XLVersionId
        {
            XL_95,
            XL_97,
            XL_2000,
            XL_XP,
            XL_2003,
            XL_2007,
            XL_2010,
            XL_2013,
            XL_2016
        }

        /// <summary>
        /// The array of different excel versions that we evaluate for
        /// </summary>
        public static System.Collections.Generic.Dictionary<XLVersionId, XLVersionInfo> VersionInfo =
            new System.Collections.Generic.Dictionary<XLVersionId, XLVersionInfo>
            {
                { XLVersionId.XL_95, new XLVersionInfo(name: "Excel 95", regKey: "Excel.Application.5", defaultVersionString: "5", defaultRegistryVersionString:"") },
                { XLVersionId.XL_97, new XLVersionInfo(name: "Excel 97", regKey: "Excel.Application.8", defaultVersionString: "8", defaultRegistryVersionString:"") },
                { XLVersionId.XL_2000, new XLVersionInfo(name: "Excel 2000", regKey: "Excel.Application.9", defaultVersionString: "9" , defaultRegistryVersionString:"") },
                { XLVersionId.XL_XP, new XLVersionInfo(name: "Excel XP", regKey: "Excel.Application.10", defaultVersionString: "10", defaultRegistryVersionString:"") },
                { XLVersionId.XL_2003, new XLVersionInfo(name: "Excel 2003", regKey: "Excel.Application.11", defaultVersionString: "11", defaultRegistryVersionString:"1.5") },
                { XLVersionId.XL_2007, new XLVersionInfo(name: "Excel 2007", regKey: "Excel.Application.12", defaultVersionString: "12", defaultRegistryVersionString:"1.6") },
                { XLVersionId.XL_2010, new XLVersionInfo(name: "Excel 2010", regKey: "Excel.Application.14", defaultVersionString: "14", defaultRegistryVersionString:"1.7") },
                { XLVersionId.XL_2013, new XLVersionInfo(name: "Excel 2013", regKey: "Excel.Application.15", defaultVersionString: "15", defaultRegistryVersionString:"1.8") },
                { XLVersionId.XL_2016, new XLVersionInfo(name: "Excel 2016", regKey: "Excel.Application.16", defaultVersionString: "16", defaultRegistryVersionString:"1.9") }
        };
    }
}
