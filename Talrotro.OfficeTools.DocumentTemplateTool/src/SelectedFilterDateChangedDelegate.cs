/*
 * Signature for handlers told of a newly selected filter date, passed as the DateTime.
 */
using Talrotro.OfficeTools.DataModel;
using System;


namespace Talrotro.OfficeTools.DocumentTemplateTool
{
    public delegate void SelectedFilterDateChangedDelegate(DateTime type);
}
