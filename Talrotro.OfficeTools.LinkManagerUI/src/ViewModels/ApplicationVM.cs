/*
 * Declares the delegate shapes for view navigation: pushing a view for a model with extra
 * arguments, popping one with arguments, quitting, and moving to a page or back.
 */
using System.Windows;
using System.Windows.Controls;
using Talrotro.OfficeTools.LinkManagerUI.Models;
using Talrotro.OfficeTools.LinkManagerUI.Views;
using Talrotro.OfficeTools.Infrastructure.Preferences;

namespace Talrotro.OfficeTools.LinkManagerUI.ViewModels
{
    public delegate void PushViewEventHandler(ModelBase nextM, params object[] paramList);
    public delegate void PopViewEventHandler(params object[] paramList);
    public delegate void QuitApplicationEventHandler();
    public delegate void NavigateToPageEventHandler(ViewModelBase newPage);
    public delegate void NavigatePageBackEventHandler();
}
