using System.Drawing;

using com.fentetro.nevo.render;
using FENTETRO.Nevo;
using FENTETRO.Nevo.Views;
using FENTETRO.NevoCommon.Constants;
using FENTETRO.NevoCommon.Diagnostic;
using FENTETRO.Services.Data;
using FENTETRO.Nevo.Views.Interfaces;
using FENTETRO.Nevo.Controls.Menu;

namespace FENTETRO.Nevo.Controls.KeyEdit
{
	/// <summary>
	/// Panel key that can be dragged while in the edit mode and opens the key menu on long
	/// press.
	/// </summary>
	public class ControlPanelButton : Button, IHasMode
	{
		protected int _holdTime = 0;
		protected Point _origin;
		protected Point _initPosition;
		KeyEditMenu  _menu;

		public ControlPanelButton(Drawable u, Drawable d, Drawable i, Drawable dis, Text l, KeyEditMenu menu)
			: base(u, d, i, dis, l)
		{
			_menu = menu;
			Mode = ButtonGroupMode.Default;
			EnableLongPress = true;
			LongPressed += OnLongPress;
			Margin = 10;
		}

		/// <summary>
		/// Checks if the button is under the default group; if not, the event will not be raised because only the default buttons handle the long press to open the key group menu.
		/// </summary>
		/// <param name="sender"></param>
		protected void OnLongPress(Button sender)
		{
			if (Mode == ButtonGroupMode.Edit)
				_menu.Visible = true;
		}
		
		public override string Label
		{
			get { return base.Label; }
			set
			{
				if (_icon == null)
				{
					// Text-only buttons let the label use the full width minus the margin on both
					// sides; this must happen before the base setter lays out the text.
					_label.Width = this.Width - (Margin * 2);
				}
				
				base.Label = value;
			}
		}

		#region IHasMode Members

		public ButtonGroupMode Mode { get; set; }

		#endregion
		
		protected override void UpdateImageVisibility()
		{
			if (!Enabled)
			{
				_up.Visible = false;
				_down.Visible = false;
				_dis.Visible = true;
			}
			else
			{
				_dis.Visible = false;
				base.UpdateImageVisibility();
			}
		}
		
		public override bool HandleDown(int x, int y)
		{

			// Edit-mode buttons take the press even when disabled, so they can still be dragged
			// and long-pressed.
			if (Enabled || Mode == ButtonGroupMode.Edit)
			{
				_origin = new Point(x, y);
				_initPosition = new Point(X,Y);
				return base.HandleDown(x, y);
			}
			else
				return false;
		}
	
		public override void HandleMove(int x, int y) 
		{
			int absoluteX = x + X;
			int absoluteY = y + Y;
			if (_menu != null && _menu.Visible)
			{
				// Menu coordinates are given relative to the panel, so the button's own position
				// is added first.
				_menu.HandleMove(absoluteX, absoluteY);
			}
			//not moving the up, down and disabled images here because we display the down image while dragging this
			//and when we stop drawing the down image the up image will be drawn automatically
			if (Mode == ButtonGroupMode.Edit) 
			{
				// Shifts the button by how far the touch moved from where the press began, so it
				// follows the finger.
				this.X = this.X - (_origin.X - x);
				this.Y = this.Y - (_origin.Y - y);
			}

			base.HandleMove(x, y);
		}
		
		public override bool HandleUp(int x, int y) 
		{
			// x and y are relative to where the button was dragged, so the absolute point is
			// taken before the button goes back.
			int absoluteX = x + X;
			int absoluteY = y + Y;

			//Set the button back to its original position
			this.X = _initPosition.X;
			this.Y = _initPosition.Y;

			if (_menu != null && _menu.Visible)
			{
				_menu.HandleUp(absoluteX, absoluteY);
			}
			return base.HandleUp(x, y);
		}
	}
}
