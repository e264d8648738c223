/*
 * What a device view sees of the core window: the window itself and a call that opens an
 * onboarding tour.
 */
using FenleRix.Constants;
using System;

namespace FenleRix.Util
{
    public interface ICoreUI
    {
        MainWindow Actual { get; }

        void MainWindow_ShowOnboarding(OnboardingTutorials tutorial, uint deviceId, uint extId, Action onClosed);
    }
}
