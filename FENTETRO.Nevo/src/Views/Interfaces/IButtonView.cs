/*
 * Declares the contract for a button view: a text label, a display orientation, horizontal and
 * vertical alignments, and four events raised through ButtonDelegate.
 */
namespace FENTETRO.Nevo.Views.Interfaces
{
	using com.fentetro.nevo.render;

	public interface IButtonView : IView
	{
		Orientation DisplayOrientation { get; set; }
		Alignment HorizontalAlignment { get; set; }
		string Label { get; set; }
		Alignment VerticalAlignment { get; set; }

		event ButtonDelegate Pressed;
		event ButtonDelegate Released;
		event ButtonDelegate Clicked;
		event ButtonDelegate LongPressed;
	}
}
