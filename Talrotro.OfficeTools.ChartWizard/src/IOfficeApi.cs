/*
 * Declares the contract shared by the Excel, PowerPoint and Word components: file opening and
 * saving, custom document properties, state properties, and an open event whose handlers receive
 * OnComponentOpenEventArgs.
 */
using System;
using NLog;
using Microsoft.Office.Interop;
using Word = Microsoft.Office.Interop.Word;
using Excel = Microsoft.Office.Interop.Excel;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace Talrotro.OfficeTools.ChartWizard
{
    /// <summary>
    /// Underlying values follow declaration order, so Excel is 0, PowerPoint 1 and Word 2.
    /// </summary>
    public enum ApplicationType
    {
        Excel,
        PowerPoint,
        Word
    }

    /// <summary>
    /// Raised through IOfficeComponent.OnComponentOpen.
    /// </summary>
    public delegate void OnComponentOpenHandler(object sender, OnComponentOpenEventArgs args);

    /// <summary>
    /// Common surface over the Excel, PowerPoint and Word components; AppType tells which host
    /// backs it.
    /// </summary>
    public interface IOfficeComponent : IDisposable
    {
        void Open(string filePath);
        bool CheckBeforeSaving();
        bool CheckBeforeOpening(string fileName);
        void SaveLocally();
        void SetCustomProperty(string propertyName, string propertyValue);
        void DeleteCustomProperty(string propertyName);        
        void ActivateNewComponent();
        string GetCustomPropertyValue(string propertyName);
        string ActiveComponentName { get; }
        string ActiveComponentPath { get; }
        string LastError { get; }
        bool IsDirty { get;  }
        /// <summary>
        /// Typed as object, so callers must cast it to a host's own type, chosen by AppType, before
        /// using host members.
        /// </summary>
        object ActiveComponent { get; }
        ApplicationType AppType { get; }
        event OnComponentOpenHandler OnComponentOpen;
    }
}
