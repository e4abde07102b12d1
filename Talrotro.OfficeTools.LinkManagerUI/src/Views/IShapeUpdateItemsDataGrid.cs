/*
 * Contract for a view that exposes a WPF DataGrid and a method to back up its column widths.
 */
using System.Windows;
using System.Windows.Controls;

using Talrotro.OfficeTools.LinkManagerUI.ViewModels;
using Talrotro.OfficeTools.LinkManagerUI.Models;
using Talrotro.OfficeTools.DataModel;

namespace Talrotro.OfficeTools.LinkManagerUI.Views
{
    public interface IShapeUpdateItemsDataGrid
    {
        void backupColumnWidths();
        DataGrid Grid { get; }
    }
}
