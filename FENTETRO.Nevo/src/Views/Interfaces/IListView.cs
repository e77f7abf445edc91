/*
 * Declares a view with a settable selected index and an IndexSelected event that carries an int.
 */
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Views.Interfaces
{
    public interface IListView : IView
    {
        int SelectedIndex { get; set; }

        event IntDelegate IndexSelected;
    }
}
