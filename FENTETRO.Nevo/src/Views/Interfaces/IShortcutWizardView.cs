/*
 * Declares the shortcut wizard view, which holds a current shortcut, a current edit shortcut, the
 * room, the active landing menu, and the current step and wizard mode. Its events cover step
 * changes, back, delete, start, stop, landing selection, finish with customization arguments, and
 * a record timeout. UpdateModeAndStep sets mode and step in one call, while SetMode and GoToStep
 * set them separately.
 */
using System;
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Controls.Shortcuts;
using FENTETRO.Nevo.Enums;

namespace FENTETRO.Nevo.Views.Interfaces
{
    public interface IShortcutWizardView : IWizardViewBase
    {
        ShortcutLandingMenu ActiveLandingMenu { get; set; }

        Shortcut CurrentShortcut { get; set; }

        Shortcut CurrentEditShortcut { get; set; }

        Room Room { get; set; }
        event EventHandler CurrentStepChanged;

        event EventHandler onBack;

        event EventHandler onDelete;

        event EventHandler<CustomizeEventArgs> onFinish;

        event EventHandler<LandingEventArgs> onLandingSelected;

        event EventHandler OnRecordTimeout;

        event EventHandler onStart;

        event EventHandler onStop;
        ShortcutWizardStep Step { get; }

        WizardViewMode WizardMode { get; }

        void Cancel();

        void FireRecordTimeOut();

        void GoToStep(ShortcutWizardStep step);

        void SetMode(WizardViewMode mode);

        void UpdateModeAndStep(WizardViewMode mode, ShortcutWizardStep step);
        
        void GoBack();

        void FinishEvent();

    }

}
