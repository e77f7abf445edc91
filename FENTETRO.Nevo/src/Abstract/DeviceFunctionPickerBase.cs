/*
 * Wraps a supplied Button as the face of a drop-down that lists device functions of type T. Press,
 * release and navigation-direction events are raised by subclasses through the protected On...
 * helpers. The picker takes the button's size and hides the drop-down arrow.
 */
namespace FENTETRO.Nevo.Abstract
{
    using com.fentetro.nevo.render;
    using FENTETRO.Nevo.Controls;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public abstract class DeviceFunctionPickerBase<T> : DropDownButton where T : Drawable
    {
        public delegate void FunctionListOpenedEventHandler(DeviceFunctionPickerBase<T> sender);
        public delegate void FunctionPickedEventHandler(T sender);

        public event FunctionPickedEventHandler FunctionDown;
        public event FunctionPickedEventHandler FunctionUp;

        public delegate void NavigationFunctionEventHandler(Direction dir);

        public event NavigationFunctionEventHandler NavFunctionDirChanged;

        protected Button _button;

        protected DeviceFunctionPickerBase(Button button, IEnumerable<T> functions, ThemeManager themes)
            : base(themes.AppTheme)
        {
            if (button == null) throw new ArgumentNullException("button");
            if (themes == null) throw new ArgumentNullException("themes");

            // A null or empty list leaves the picker disabled with no list set; otherwise the
            // items go to the base as Drawables. The sequence is enumerated twice, once to count
            // and once to copy.
            if (functions == null || functions.Count() == 0)
            {
                Enabled = false;
            }
            else
            {
                SetList(functions.Cast<Drawable>().ToList());
            }

            _button = button;

            SetButton(button);

            Width = button.Width;
            Height = button.Height;

            ShowArrow = false;
        }

        /// <summary>
        /// Each helper raises its event only when a handler is attached.
        /// </summary>
        protected void OnFunctionDown(T sender)
        {
            if (FunctionDown != null) FunctionDown(sender);
        }

        protected void OnFunctionUp(T sender)
        {
            if (FunctionUp != null) FunctionUp(sender);
        }

        protected void OnNavFunctionDirectionChanged(Direction dir)
        {
            if (NavFunctionDirChanged != null) NavFunctionDirChanged(dir);
        }
    }
}
