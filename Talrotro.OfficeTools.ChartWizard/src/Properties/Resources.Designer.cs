namespace Talrotro.OfficeTools.ChartWizard.Properties
{
    /// <summary>The chart wizard's strings (Resources.resx).</summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("Talrotro.OfficeTools.ChartWizard.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string SecurityStepCaption
        {
            get { return ResourceManager.GetString("SecurityStepCaption", resourceCulture); }
        }

        internal static string WizardCaptionDefinitionStep
        {
            get { return ResourceManager.GetString("WizardCaptionDefinitionStep", resourceCulture); }
        }

        internal static string WizardCaptionFieldStep
        {
            get { return ResourceManager.GetString("WizardCaptionFieldStep", resourceCulture); }
        }

        internal static string WizardCaptionLayoutStep
        {
            get { return ResourceManager.GetString("WizardCaptionLayoutStep", resourceCulture); }
        }

        internal static string WizardCaptionPropertiesStep
        {
            get { return ResourceManager.GetString("WizardCaptionPropertiesStep", resourceCulture); }
        }

        internal static string WizardPathSingleSecurityChart
        {
            get { return ResourceManager.GetString("WizardPathSingleSecurityChart", resourceCulture); }
        }

        internal static string WizardPathMutipleSecurityChart
        {
            get { return ResourceManager.GetString("WizardPathMutipleSecurityChart", resourceCulture); }
        }

        internal static string WizardPathTwoSecuritySpreadRatioChart
        {
            get { return ResourceManager.GetString("WizardPathTwoSecuritySpreadRatioChart", resourceCulture); }
        }

        internal static string WizardPathSeasonalityChart
        {
            get { return ResourceManager.GetString("WizardPathSeasonalityChart", resourceCulture); }
        }

        internal static string WizardPathTemplatesChart
        {
            get { return ResourceManager.GetString("WizardPathTemplatesChart", resourceCulture); }
        }
    }
}
