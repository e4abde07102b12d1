// Stands in for Office's interop assembly (Microsoft.Office.Interop.Word): Word is a host these machines lack.
// Only the members that the project's code calls. Run records each call and returns 0.
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;

namespace Microsoft.Office.Interop.Word
{
    public interface Application
    {
        Document ActiveDocument { get; }
        Documents Documents { get; }
        object Run(string MacroName, params object[] args);
        event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;
    }

    public partial class ApplicationClass : Application
    {
        /// <summary>Every Run call, in order.</summary>
        public readonly List<MacroCall> Calls = new List<MacroCall>();

        public Document ActiveDocument => Documents.Active;
        public Documents Documents { get; } = new Documents();

        public object Run(string MacroName, params object[] args)
        {
            lock (Calls) Calls.Add(new MacroCall(MacroName, args));
            return CarryOutDocumentMacro(MacroName, args);
        }
    }

    public class Documents
    {
        private readonly List<Document> list = new List<Document>();
        internal Document Active;
        /// <summary>Raised for each document added or opened (the application's DocumentOpen).</summary>
        internal event System.Action<Document> Opened;

        public int Count => list.Count;

        public Document Add() => Open(new Document("Document" + (list.Count + 1), ""));

        /// <summary>The file's content is not read (no file format here): the document opens empty under the file's name.</summary>
        public Document Open(object FileName)
        {
            string path = System.Convert.ToString(FileName);
            return Open(new Document(System.IO.Path.GetFileName(path), System.IO.Path.GetDirectoryName(path)));
        }

        private Document Open(Document document)
        {
            list.Add(document);
            Active = document;
            Opened?.Invoke(document);
            return document;
        }
    }

    public class Document
    {
        internal Document(string name, string path) { Name = name; Path = path; }

        public string Name { get; }
        /// <summary>The folder the document was opened from, "" for a document never saved.</summary>
        public string Path { get; }
        public string FullName => Path == "" ? Name : System.IO.Path.Combine(Path, Name);
        public bool Saved { get; set; } = true;

        public void Save() { Saved = true; }
    }
}
