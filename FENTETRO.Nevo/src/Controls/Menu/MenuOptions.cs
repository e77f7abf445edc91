/*
 * Drop-down whose list keeps its insertion order and marks the pressed entry as a pressed Button.
 */
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controls.Menu
{
    public class MenuOptions : DropDownButton
    {
        public MenuOptions(NevoTheme theme) : base(theme)
        {
            _list.AllowSorting = false;
        }

        /// <summary>
        /// A non-negative index presses that entry. A negative index releases the currently
        /// selected entry instead. The base handler runs afterwards in both cases.
        /// </summary>
        protected override void _list_IndexPressed(int i)
        {
            if (i >= 0)
            {
                var button = _list[i] as Button;
                if (button != null)
                {
                    button.IsPressed = true;
                }
            }
            else if(_list.SelectedIndex>=0)
            {
                var button = _list[_list.SelectedIndex] as Button;
                if (button != null)
                {
                    button.IsPressed = false;
                }
            }
            base._list_IndexPressed(i);
        }
    }
}
