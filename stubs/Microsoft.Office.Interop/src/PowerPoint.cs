// Stands in for Office's interop assembly (Microsoft.Office.Interop.PowerPoint) and Microsoft.Office.Core's
// MsoTriState: PowerPoint is a host these machines lack. Only the members that the project's code calls. Run records
// each call and returns 0.
using System.Collections.Generic;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Excel;

namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoTrue = -1, msoFalse = 0 }
}

namespace Microsoft.Office.Interop.PowerPoint
{
    public interface Application
    {
        Presentation ActivePresentation { get; }
        Presentations Presentations { get; }
        /// <summary>dynamic, as the embedded interop types give it: callers assign the result straight to a string.</summary>
        dynamic Run(string MacroName, params object[] safeArrayOfParams);
        event EApplication_PresentationOpenEventHandler PresentationOpen;
    }

    public partial class ApplicationClass : Application
    {
        /// <summary>Every Run call, in order.</summary>
        public readonly List<MacroCall> Calls = new List<MacroCall>();

        public Presentation ActivePresentation => Presentations.Active;
        public Presentations Presentations { get; } = new Presentations();

        public dynamic Run(string MacroName, params object[] safeArrayOfParams)
        {
            lock (Calls) Calls.Add(new MacroCall(MacroName, safeArrayOfParams));
            return CarryOutDocumentMacro(MacroName, safeArrayOfParams);
        }
    }

    public class Presentations
    {
        private readonly List<Presentation> list = new List<Presentation>();
        internal Presentation Active;

        public int Count => list.Count;

        public Presentation Add(MsoTriState WithWindow = MsoTriState.msoTrue)
        {
            var presentation = new Presentation("Presentation" + (list.Count + 1));
            list.Add(presentation);
            return Active = presentation;
        }
    }

    public class Presentation
    {
        internal Presentation(string name) { Name = name; }

        public string Name { get; }
        public MsoTriState Saved { get; set; } = MsoTriState.msoTrue;

        public void Save() { Saved = MsoTriState.msoTrue; }
    }
}
