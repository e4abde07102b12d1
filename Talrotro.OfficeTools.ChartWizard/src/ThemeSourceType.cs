/*
 * Names three theme origins: preset, custom and received themes.
 */
namespace Talrotro.OfficeTools.ChartWizard
{
    internal enum ThemeSourceType
    {
        PresetTheme,
        CustomTheme,
        ReceivedTheme,
    }
}
