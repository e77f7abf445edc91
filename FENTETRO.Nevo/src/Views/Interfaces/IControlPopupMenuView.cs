/*
 * Declares a popup menu view over a list of ControlPopupMenuItem entries that can be replaced
 * whole, appended to, or removed by index.
 */
namespace FENTETRO.Nevo.Views.Interfaces
{
	using System.Collections.Generic;

	using FENTETRO.Nevo.Controllers;

	public interface IControlPopupMenuView : IView
	{
		List<ControlPopupMenuItem> MenuItems { get; set; }

		void AddItem(ControlPopupMenuItem menuItem);

		void RemoveItem(int index);
	}
}
