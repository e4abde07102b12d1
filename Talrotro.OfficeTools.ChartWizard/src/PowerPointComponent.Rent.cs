namespace Talrotro.OfficeTools.ChartWizard
{
    public partial class PowerPointComponent
    {
        /// <summary>Finds the PowerPoint instance of the cookie once and listens for the presentations it opens.</summary>
        private void RentPowerPointApp()
        {
            if (_powerPointApp != null)
                return;
            _powerPointApp = RentPowerPointApplication(_powerPointCookie);
            _powerPointApp.PresentationOpen += _powerPointApp_PresentationOpen;
        }
    }
}
