namespace com.fentetro.nevo.render
{
	/// <summary>
	/// Proxy container allows a control to be moved across other controls by proxying all attributes.
	/// One example would be a control that moves across a grid of squares. Each square has its own attributes such as
	/// text, background color, border color, etc. If this control is proxied, the attributes from the source control are
	/// used when drawing this control.  Since this control is drawn after all the squares it will always appear on top.
	/// </summary>
	public class Proxy: Panel
	{
		#region Constructors
		/// <summary>
		/// Size follows the target, so the base size given here is never used.
		/// </summary>
		public Proxy(Drawable target): base(0, 0)
		{
			Target = target;
		}
		#endregion

		#region Fields
		protected Drawable _target = null;
		public bool ForwardEvents = true;
		#endregion

		#region Properties
		public override bool Enabled
		{
			get
			{
				return base.Enabled;
			}
			set
			{
				// Writes the field directly; the getter still goes through the base property.
				_enabled = value;
			}
		}

		public override int Height
		{
			get
			{
				if (Target != null)
					return Target.Height;
				return 0;
			}
		}

		public Drawable Target
		{
			get
			{
				return _target;
			}
			set
			{
				_target = value;
			}
		}

		public override int Width
		{
			get
			{
				if (Target != null)
					return Target.Width;
				return 0;
			}
		}
		#endregion

		#region Public Methods
		public override bool Draw(int deltaMs)
		{
			bool result = false;
			
			if (_target != null)
			{
				bool enabled = _target.Enabled;
				Panel parent = _target.Parent;
				
				// The target is drawn with the proxy's enabled state and parent, so its position
				// resolves relative to the proxy, and both are restored afterwards.
				_target.Enabled = Enabled;
				_target.Parent = this;

				result = Target.Draw(deltaMs);
	
				_target.Enabled = enabled;
				_target.Parent = parent;
			}
			
			return result;
		}

		public override bool HandleDown(int x, int y)
		{
			// Touch handling goes to the target only while ForwardEvents is set and a target
			// exists.
			return ForwardEvents && Target != null && Target.HandleDown(x, y);
		}

		public override void HandleMove(int x, int y)
		{
			if (ForwardEvents && Target != null)
				Target.HandleMove(x, y);
		}

		public override bool HandleUp(int x, int y)
		{
			return ForwardEvents && Target != null && Target.HandleUp(x, y);
		}
		#endregion
	}
} // namespace com.fentetro.nevo.render
