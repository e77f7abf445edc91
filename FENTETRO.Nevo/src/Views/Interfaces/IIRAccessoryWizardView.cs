/*
 * Defines the steps of an IR accessory wizard and the view contract that moves through them. The
 * view exposes the current accessory, room, step and wizard mode. It raises navigation, start and
 * stop, connection and accessory type events, and it can be sent to a step, switched to a mode or
 * cancelled.
 */
using System;
using com.fentetro.nevo.render;
using FENTETRO.Nevo.Config;
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Enums;

namespace FENTETRO.Nevo.Views.Interfaces
{
    /// <summary>
    /// Failed has the same underlying value as DidNotConnect, so the two compare equal and a switch
    /// cannot list them as separate cases.
    /// </summary>
    public enum IRAccessoryWizardStep
    {
        SelectAccessory,
        Pairing,
        Scanning,
        Connected,
        Information,
        DidNotConnect,

        // The controller's spelling of the failed connection step.
        Failed = DidNotConnect
    }

    public interface IIRAccessoryWizardView : IWizardViewBase
    {
        NevoBase CurrentIRAccessory { get; set; }

        Room Room { get; set; }

        IRAccessoryWizardStep Step { get; }

        WizardViewMode WizardMode { get; }

        event EventHandler CurrentStepChanged;

        event BoolDelegate OnAccessoryConnected;

        event AccessoryTypeSelected OnAccessoryTypeSelected;

        event EventHandler OnBack;

        event EventHandler OnStart;

        event EventHandler OnStop;

        event EventHandler OnNext;

        void Cancel();

        void GoToStep(IRAccessoryWizardStep step);

        void SetMode(WizardViewMode mode);
    }
}
