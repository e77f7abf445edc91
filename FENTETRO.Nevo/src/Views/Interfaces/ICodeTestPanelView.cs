/*
 * Declares a code test panel view that exposes a code set, a device type name, a test remote view
 * and a settable maximum number of worked buttons. It reports user actions through parameterless
 * events, an IR press event that carries an int, and a WorksClicked handler type defined on
 * CodeTestPanelViewBase. Callers drive it by setting the current function, processing a worked
 * result, resetting it and deactivating it.
 */
using System;
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.NevoCommon.Interfaces;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Views.Interfaces
{
    public interface ICodeTestPanelView : IView
    {
        string CodeSet { get; }

        string DeviceTypeName { get; }

        event EmptyDelegate CodeSearchClicked;

        event EmptyDelegate CodeTestFinished;

        event EmptyDelegate DoesNotWorkClicked;

        event EmptyDelegate ModelSearchClicked;

        event EmptyDelegate SubscribeWizardButtonEvent;

        event IntDelegate TestIrPressed;

        event EmptyDelegate TestIrReleased;

        event EmptyDelegate UnSubscribeWizardButtonEvent;

        event CodeTestPanelViewBase.WorksClickedEventHandler WorksClicked;

        int MaxWorkedButtons { get; set; }

        CodeTestRemoteView TestRemote { get; }

        void Deactivated();
        void ProcessWorksClicked(int functionId, String functionName);
        void Reset();
        void SetCurrentFunction(int functionId, string functionName, string deviceTypeName, IControl control, string codeSet, int currentFunctionItteration, int totalFunctionItterations);
        /// <summary>
        /// Differs from the other overload only by an extra brand string placed between the device
        /// type name and the control.
        /// </summary>
        void SetCurrentFunction(int functionId, string functionName, string deviceTypeName, string brand, IControl control, string codeSet, int currentFunctionItteration, int totalFunctionItterations);
    }
}
