/*
 * Declares the base wizard view: a view that also exposes themes and can go back.
 */
using FENTETRO.Nevo.Controls;

namespace FENTETRO.Nevo.Views.Interfaces
{
    public interface IWizardViewBase : IView
    {
        ThemeManager Themes { get; }

        void GoBack();

    }
}
