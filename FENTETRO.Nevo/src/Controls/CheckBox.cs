/*
 * Checkbox on Button whose press toggles the pressed state, exposed as IsChecked; release is
 * consumed without changing it.
 */
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls
{
    internal class CheckBox : Button
    {

        public CheckBox(Drawable u, Drawable d, Drawable i, Text l)
			:base(u,d,i,l)
		{
		}

		public bool IsChecked
		{
			get { return _pressed; }
			set { _pressed = value; }
		}

		public override bool HandleDown(int x, int y)
		{
			_pressed = !_pressed;
			
			return true;
		}

		public override bool HandleUp(int x, int y)
		{
			return true;
		}
    }
}
