/*
 * Defines a fixed set of shared instances, one per wizard path. Each pairs a key string with a
 * label whose "&" marks the keyboard access character. ShortName maps the key to resource text, or
 * to a literal for edit and drag-and-drop. Any other key gives "None". Callers compare paths by
 * reference against these static fields. Value can be reassigned, and ShortName follows it while
 * LongName stays fixed.
 */
using Talrotro.OfficeTools.ChartWizard.Properties;

namespace Talrotro.OfficeTools.ChartWizard
{
    /// <summary>
    /// Describes a path the user has chosen through the Chart Wizard user interface.
    /// </summary>
    public class ChartWizardPath
    {
        /// <summary>
        /// The fields are static but not readonly, so assigning one swaps the instance that
        /// reference comparisons match.
        /// </summary>
        public static ChartWizardPath SingleSecurityChartPath = new ChartWizardPath("ChartWizardSingleSecurityPath", "&Single Security Chart");
        public static ChartWizardPath MultipleSecurityChartPath = new ChartWizardPath("ChartWizardMultipleSecurityPath", "&Multiple Security Chart");
        public static ChartWizardPath TwoSecuritySpreadRatioChartPath = new ChartWizardPath("ChartWizardTwoSecuritySpreadRatioPath", "&Two Security Spread/Ratio Chart");
        public static ChartWizardPath SeasonalityChartPath = new ChartWizardPath("ChartWizardSeasonalityPath", "S&easonality Chart");
        public static ChartWizardPath TemplatesChartPath = new ChartWizardPath("ChartWizardTemplatesPath", "&Templates Chart");
        public static ChartWizardPath EditChartPath = new ChartWizardPath("ChartWizardEditPath", "E&dit Chart");
        public static ChartWizardPath DragDropChartPath = new ChartWizardPath("ChartWizardDragDropPath", "Drag and Drop Chart");
        public static ChartWizardPath NonePath = new ChartWizardPath("ChartWizardNonePath", "None");

        private string _value;
        private readonly string _longName;

        /// <summary>
        /// The constructor is private, so the static fields are the only instances.
        /// </summary>
        private ChartWizardPath(string value, string longName)
        {
            _value = value;
            _longName = longName;
        }
        public string Value
        {
            get
            {
                return _value;
            }

            // Changing the key changes what ShortName returns but not LongName, so the two can
            // stop matching.
            set
            {
                _value = value;
            }
        }

        public string LongName
        {
            get { return _longName; }
        }

        public string ShortName
        {
            get
            {
                // The cases match the keys given to the static fields. NonePath and any other
                // unknown key fall through to "None".
                switch (_value)
                {
                    case "ChartWizardSingleSecurityPath":
                        return Resources.WizardPathSingleSecurityChart;
                    case "ChartWizardMultipleSecurityPath":
                        return Resources.WizardPathMutipleSecurityChart;
                    case "ChartWizardTwoSecuritySpreadRatioPath":
                        return Resources.WizardPathTwoSecuritySpreadRatioChart;
                    case "ChartWizardSeasonalityPath":
                        return Resources.WizardPathSeasonalityChart;
                    case "ChartWizardTemplatesPath":
                        return Resources.WizardPathTemplatesChart;
                    case "ChartWizardEditPath":
                        return "Edit Chart";
                    case "ChartWizardDragDropPath":
                        return "Drag and Drop Chart";
                    default:
                        return "None";
                }
            }
        }
    }
}
