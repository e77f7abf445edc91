/*
 * Declares the device setup wizard view, which exposes its panels: code test, device
 * customization, and top and full type and brand lists. It also exposes the hint labels, a code
 * set dialog box and the panels' height. Each Recreate method rebuilds one list from a
 * DeviceContext and wires a ButtonDelegate for clicks, and the two type lists also take hint label
 * text. HideAll, a popup, a question prompt with a callback, a settable back button and a
 * BackClicked event cover navigation.
 */
using FENTETRO.Nevo.Abstract.View;
using FENTETRO.Nevo.Controllers;
using FENTETRO.Nevo.Controls;
using FENTETRO.Nevo.Controls.SetupWizard;
using FENTETRO.Nevo.Flow.Implementation.DeviceFlow;
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Views.Interfaces
{
    public interface ISetupWizardView : IWizardViewBase
    {
        bool BackButtonVisible { get; set; }

        CodeTestPanelController CodeTestPanel { get; }

        DeviceCustomizationViewController DeviceCustomizationPanel { get; }

        FullBrandList DeviceFullBrandPanel { get; }

        FullTypeList DeviceFullTypePanel { get; }

        TopBrandList DeviceTopBrandPanel { get; }

        TopTypeList DeviceTypePanel { get; }

        CodeSetDialogBox DialogBox { get; }

        int PanelsHeight { get; }

        Label TextDeviceTypesHint { get; }

        Label TextSetupHint { get; }

        Label TextTopBrandsHint { get; }

        event EmptyDelegate BackClicked;

        void Add(int x, int y, IView d);

        void HideAll();

        void RecreateFullBrandList(DeviceContext context, ButtonDelegate clicked);

        void RecreateFullTypeList(DeviceContext context, ButtonDelegate clicked, string labelHint);

        void RecreateTopBrandList(DeviceContext context, ButtonDelegate clicked);

        void RecreateTopTypeList(DeviceContext context, ButtonDelegate clicked, string labelHint);

        void ShowPopup(PopupDelegate callback);

        void ShowQuestion(string title, string question, PopupDelegate callback);
    }
}
