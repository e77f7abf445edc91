/*
 * Minimal IViewState that holds only a settable flag for whether the view is visible.
 */
using FENTETRO.Nevo.Views.Interfaces;

namespace FENTETRO.Nevo.Abstract.View
{
    public class ViewStateBase : IViewState
    {
        public bool IsViewVisible { get; set; }

        public ViewStateBase()
        {
            
        }
    }
}
