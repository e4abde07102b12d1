namespace Talrotro.OfficeTools.Infrastructure.Preferences
{
    /// <summary>
    /// Everything the user has chosen in the tools' option panels, saved as one file.
    /// </summary>
    public class Preferences
    {
        public enum CopyReferencingEnum
        {
            Range,
            AdjacentReference
        }

        public Preferences()
        {
            IntelliClonePreferences = new IntelliClonePreferences();
            LinkManagerPreferences = new LinkManagerPreferences();
        }

        public IntelliClonePreferences IntelliClonePreferences { get; set; }

        public LinkManagerPreferences LinkManagerPreferences { get; set; }
    }

    /// <summary>
    /// Options of the Intelli Clone panel. A new user starts with a plain range copy that shifts
    /// one row down or one column right and keeps links.
    /// </summary>
    public class IntelliClonePreferences
    {
        public IntelliClonePreferences()
        {
            CopyReferencing = Preferences.CopyReferencingEnum.Range;
            CloneDownShiftRows = 1;
            CloneRightShiftColumns = 1;
            AutoShiftRange = true;
            PreserveLinks = true;
            ExpanderTransposeExpanded = true;
            ExpanderPasteSpecialExpanded = true;
        }

        public Preferences.CopyReferencingEnum CopyReferencing { get; set; }
        public int SkipMaxBlanks { get; set; }
        public bool PreserveValues { get; set; }
        public bool PreserveLinks { get; set; }
        public int CloneDownShiftRows { get; set; }
        public int CloneDownShiftColumns { get; set; }
        public int CloneRightShiftRows { get; set; }
        public int CloneRightShiftColumns { get; set; }
        public bool AutoShiftRange { get; set; }
        public bool ExpanderTransposeExpanded { get; set; }
        public bool ExpanderPasteSpecialExpanded { get; set; }
    }

    /// <summary>
    /// Options of the link manager.
    /// </summary>
    public class LinkManagerPreferences
    {
        public bool HideFormAfterCompletion { get; set; }
        public bool SimpleViewNoThumbnails { get; set; }
    }
}
