/*
 * Contract for pages with entry and exit animations, where the exit call takes a callback to run
 * once the animation ends.
 */
using System;

namespace Talrotro.OfficeTools.LinkManagerUI.Views
{
    public interface IAnimatedEntryExitPage
    {
        void DoExitAnimation(Action toCallWhenCompleted);

        void DoEntryAnimation();

        bool IsCurrentlyAnimating { get; }
    }
}
