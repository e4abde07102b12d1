namespace Talrotro.OfficeTools.DataModel.Schemas
{
    /// <summary>XML namespaces of the template service documents.</summary>
    public static class Namespaces
    {
        public const string Xltsvsvc = "http://schemas.example/xltsvsvc";
    }
}
