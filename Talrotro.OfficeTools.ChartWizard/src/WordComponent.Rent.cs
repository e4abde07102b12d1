namespace Talrotro.OfficeTools.ChartWizard
{
    public partial class WordComponent
    {
        /// <summary>Finds the Word instance of the cookie once and listens for the documents it opens.</summary>
        private void RentWordApp()
        {
            if (_wordApp != null)
                return;
            _wordApp = RentWordApplication(_wordCookie);
            _wordApp.DocumentOpen += _wordApp_DocumentOpen;
        }
    }
}
