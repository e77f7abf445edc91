/*
 * Declares the base contract for views: position, size, centre, visibility, enabled state, parent
 * panel and tag. It also covers drawing by elapsed milliseconds, hit testing, and down, up, move
 * and key input handlers.
 */
namespace FENTETRO.Nevo.Views.Interfaces
{
	using com.fentetro.nevo.render;

	public interface IView
	{
		int CenterX { get; }

		int CenterY { get; }

		bool Enabled { get; set; }

		int Height { get; set; }

		Panel Parent { get; }

		object Tag { get; set; }

		bool Visible { get; set; }

		int Width { get; set; }

		int X { get; set; }

		int Y { get; set; }

		bool Contains(int x, int y);

		bool Draw(int deltaMs);

		bool HandleDown(int x, int y);

		bool HandleKey(int unicode);

		void HandleMove(int x, int y);

		bool HandleUp(int x, int y);
	}
}
