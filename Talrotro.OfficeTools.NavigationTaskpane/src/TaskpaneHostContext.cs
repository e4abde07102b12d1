namespace Talrotro.OfficeTools.NavigationTaskpane.WinForm
{
    /// <summary>
    /// Used by the navigation taskpane container to know what content is currently in view<see cref="NavigationContainer"/>
    /// </summary>
    public enum TaskpaneHostContext
    {
        /// <summary>
        /// NavigationPane is never the value while navigation is first shown, because the context
        /// starts as None until a revert.
        /// </summary>
        None = 0 ,
        NavigationPane ,
        DataTransparency
    }
}
