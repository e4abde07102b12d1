/*
 * Reports a tool-usage event by prefixing the enum member name with PasteSpecial_, so Cancel is
 * sent as PasteSpecial_Cancel; the asynchronous send is not awaited.
 */
namespace Talrotro.OfficeTools.IntelliClone.Util
{
    public class MeteringUtil
    {
        public enum MeteringAction
        {
            Open,
            Transpose,
            PasteDown,
            PasteRight,
            OK,
            Cancel
        }

        public static void SendMeteringTail(MeteringAction meteringAction)
        {
            ApiV3DataAdaptor.Metering.ToolMetering.SendMeteringTailAsync("PasteSpecial_" + meteringAction.ToString());
        }
    }
}
