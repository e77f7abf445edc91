/*
 * Panel holding a single button built by the subclass, tagged with the code set, optional function
 * id and key type it stands for. Touch down and up go to the panel's base handling first and then
 * fire ButtonDown or ButtonUp, which stay silent while FunctionId is null.
 */
namespace FENTETRO.Nevo.Abstract
{
    using System;
    using com.fentetro.nevo.render;
    using Button = com.fentetro.nevo.render.Button;
    using FENTETRO.Nevo.Config;
    using FENTETRO.Nevo.Controls;

    public abstract class DevicePowerInputButtonBase<T> : Panel where T : Drawable
    {
        public delegate void ButtonClickedEventHandler(T sender);

        public event ButtonClickedEventHandler ButtonDown;
        public event ButtonClickedEventHandler ButtonUp;
        protected Button _button;
        protected readonly ThemeManager _themes;

        protected DevicePowerInputButtonBase(ThemeManager themes, int? functionId, KeyType functionType, string codeSet, string buttonLabel)
            : base(0, 0)
        {
            if (themes == null) throw new ArgumentNullException("themes");
            // A null, empty or whitespace-only code set is rejected.
            if (String.IsNullOrWhiteSpace(codeSet)) throw new ArgumentNullException("codeSet");

            _themes = themes;

            CodeSet = codeSet;
            FunctionId = functionId;
            FunctionType = functionType;

            // CreateButton runs inside this constructor, before the subclass constructor body, so
            // an override can rely only on _themes and the three properties set above.
            _button = CreateButton(buttonLabel);
            Add(0, 0, _button);

            Width = _button.Width;
            Height = _button.Height;
        }

        public string CodeSet
        {
            get;
            private set;
        }

        public int? FunctionId
        {
            get;
            private set;
        }

        public KeyType FunctionType
        {
            get;
            private set;
        }

        protected abstract Button CreateButton(string buttonLabel);

        protected virtual void FireButtonDown()
        {
            // Handlers receive this instance cast to T, which is null when the instance is not a
            // T.
            if (FunctionId.HasValue && ButtonDown != null)
                ButtonDown(this as T);
        }

        protected virtual void FireButtonUp()
        {
            if (FunctionId.HasValue && ButtonUp != null)
                ButtonUp(this as T);
        }

        /// <summary>
        /// The event fires whatever the base returned, and the base result is passed back
        /// unchanged.
        /// </summary>
        public override bool HandleDown(int x, int y)
        {
            var handled = base.HandleDown(x, y);
            FireButtonDown();

            return handled;
        }

        public override bool HandleUp(int x, int y)
        {
            var handled = base.HandleUp(x, y);
            FireButtonUp();

            return handled;
        }
    }
}
