/*
 * Declares a holder for a ControlPopupMenuView whose menu can be shown or hidden.
 */
namespace FENTETRO.Nevo.Views.Interfaces
{
    public interface IControlPopupMenu
    {
        ControlPopupMenuView ControlPopupMenuView { get; set; }
        void HidePopupMenu();
        void ShowPopupMenu();
    }
}
