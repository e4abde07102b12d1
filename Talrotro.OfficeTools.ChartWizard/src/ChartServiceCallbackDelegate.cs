/*
 * Declares a callback delegate that takes an IAsyncResult and returns nothing.
 */
using System;

namespace Talrotro.OfficeTools.ChartWizard
{
    internal delegate void ChartServiceCallbackDelegate(IAsyncResult result);
}
