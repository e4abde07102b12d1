using System;

namespace WizardControls
{
    /// <summary>Raised when a picker's filter was reset as a whole.</summary>
    public delegate void FilterUpdatedEvent(object sender, EventArgs e);

    /// <summary>Raised when one of a picker's lists changed; type is that list's binding tag.</summary>
    public delegate void DynamicFilterUpdatedEvent(object sender, EventArgs e, int type);
}
