/*
 * Holds the visibility flags, search texts and theme and shape identifiers for the device setup
 * screen. Its helpers clear the panel and dialog flags together and test whether any of them is
 * shown.
 */
using FENTETRO.Nevo.Abstract.View;

namespace FENTETRO.Nevo.Views.ViewStates
{
   public class SetupDeviceControllerViewState : ViewStateBase
    {
        public string BrandsSearchDialogText { get; set; }

        public string CodeSearchText { get; set; }

        public string DeviceButtonThemeId { get; set; }

        public string DeviceLabel { get; set; }

        public string DeviceShapeId { get; set; }

        public string DeviceThemeId { get; set; }

        public bool IsBrandPanelVisible { get; set; }

        public bool IsCodeSearchDialogVisible { get; set; }

        public bool IsCodeTestPanelVisible { get; set; }

        public bool IsCustomizationPanelVisible { get; set; }

        public bool IsDeviceTypeVisible { get; set; }

        public bool IsDialogVisible
        {
           
            // True only when the code search, model search and no-codes dialogs are all visible at
            // once; if any one is hidden this is false.
            get { return IsCodeSearchDialogVisible && IsModelSearchDialogVisible && IsNoCodesFoundDialogBoxVisible; }
        }

        public bool IsHideBackButton { get; set; }

        public bool IsModelSearchDialogVisible { get; set; }

        public bool IsNoCodesFoundDialogBoxVisible { get; set; }

        public bool IsOpenCustomizationRemoteDrawer { get; set; }

        public bool IsOtherBrandsDialogVisible { get; set; }

        public bool IsOtherTypesDialogVisible { get; set; }

        public bool IsSetupButtonsVisible { get; set; }

        public string ModelSearchText { get; set; }

        public string OtherTypesSearchDialogText { get; set; }
        public int ResourceId { get; set; }

        internal void HideAllViews()
        {
            // Clears nine flags; IsNoCodesFoundDialogBoxVisible, IsHideBackButton and
            // IsOpenCustomizationRemoteDrawer keep their values.
            IsSetupButtonsVisible = false;
            IsBrandPanelVisible = false;
            IsDeviceTypeVisible = false;
            IsCodeTestPanelVisible = false;
            IsCustomizationPanelVisible = false;
            IsOtherBrandsDialogVisible = false;
            IsCodeSearchDialogVisible = false;
            IsModelSearchDialogVisible = false;
            IsOtherTypesDialogVisible = false;
        }

        public bool isViewCanShow()
        {
            // True when any of eight panel or dialog flags is set. IsSetupButtonsVisible and
            // IsNoCodesFoundDialogBoxVisible are not checked, so with only those set this returns
            // false.
            return IsBrandPanelVisible || IsDeviceTypeVisible || IsCodeTestPanelVisible || IsCustomizationPanelVisible || IsOtherBrandsDialogVisible || IsCodeSearchDialogVisible || IsModelSearchDialogVisible || IsOtherTypesDialogVisible;
        }
    }
}
