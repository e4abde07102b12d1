/*
 * Property bag of three settable strings for a file's path, owner and last edit, with no
 * behaviour.
 */
namespace Talrotro.OfficeTools.LinkManagerUI.ViewModels
{
    public class FileDescriptorDesign
    {
        public FileDescriptorDesign()
        {
            
        }
        public string FullPath { get; set; }

        public string Owner { get; set; }

        public string LastEdit { get; set; }

    }
}
