/*
 * Declares a single settable flag that says whether a view is visible.
 */
namespace FENTETRO.Nevo.Views.Interfaces
{
    public interface IViewState
    {
        bool IsViewVisible { get; set; }
    }
}
