/*
 * A list panel whose scroll range reaches _shiftSize past the start, so the first item can be
 * shown pushed in by that amount. CalculateMaxOffset works out the scroll limit from item count,
 * sizes, padding and dividers, then calls AdjustOffset to clamp the current offset.
 * EnsureItemIsVisible uses the same shifted limits.
 */
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls
{
    public class DeviceShiftedListPanel : ListPanel
    {
        private int _shiftSize;

        public DeviceShiftedListPanel(int width, int height, Orientation o)
            : base(width, height, o)
        {
        }

        public int ShiftSize
        {
            get
            {
                return _shiftSize;
            }
            set
            {
                _shiftSize = value;
            }
        }
		
		/// <summary>
		/// When the content is shorter than the view (_offsetMax &lt; 0), the list is centred. For
		/// example, with _offsetMax = -100 and Padding = 10, the offset becomes -50 - 5 = -55.
		/// Otherwise the offset is clamped to the range -_shiftSize.._offsetMax, and scrolling
		/// stops at either end.
		/// </summary>
		protected override void AdjustOffset()
		{
			// apply max/min constraints for cases where items list is shorter than screen space
			if (_offsetMax < 0)
			{
				_offsetCurrent = _offsetMax / 2 - Padding / 2;
			}
			else if (_offsetCurrent < -_shiftSize)
			{
				_offsetCurrent = -_shiftSize;
				_scrollSpeed = 0;
			}
			else if(_offsetCurrent > _offsetMax)
			{
				_offsetCurrent = _offsetMax;
				_scrollSpeed = 0;
			}
		}

        protected override void CalculateMaxOffset()
        {
            // There is one divider between each pair of items, so there are Count - 1 dividers
            // when dividers are drawn and none otherwise.
            int dividerCount = DrawDivider ? _controls.Count - 1 : 0;			
            switch(_listOrientation)
            {
                case Orientation.Horizontal: _offsetMax = _controls.Count * (ItemSize.Width + Padding) + dividerCount*DividerWidth - Width; break;
                // Example: 10 items that are 60 high, Padding 10, dividers 2 high, and a view 500
                // high give 10*70 + 9*2 - 500 = 218.
                case Orientation.Vertical: _offsetMax = _controls.Count * (ItemSize.Height + Padding) + dividerCount*DividerHeight - Height; break;
            }
            
            // The shift is added only when the list actually scrolls. With a shift of 40, the 218
            // above becomes 258.
            if (_offsetMax > 0)
                _offsetMax += _shiftSize;
            
            CalculateVisibleItems();

            if (_offsetMax < 0 && !CenterItems)
            {
                _offsetMax = -VisibilityMargin;
            }

            AdjustOffset();
        }

        /// <summary>
        /// This has an effect only when the list scrolls. The first item goes to -_shiftSize and
        /// the last to _offsetMax. Any other item uses the base placement, and a resulting offset
        /// of 0 is changed to -_shiftSize.
        /// </summary>
        public override void EnsureItemIsVisible(int index)
        {
            if (_offsetMax > 0)
            {
                if (index == 0)
                {
                    _offsetCurrent = -_shiftSize;
                }
                else if(index == Count-1)
                {
                    _offsetCurrent = _offsetMax;
                }
                else
                {
                    base.EnsureItemIsVisible(index);
                    if(_offsetCurrent == 0)
                        _offsetCurrent = -_shiftSize;
                }
            }            
        }
    }
}
