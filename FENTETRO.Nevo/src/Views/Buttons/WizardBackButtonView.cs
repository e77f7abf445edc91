/*
 * Panel that puts a theme-built back button on the left and a grey text label beside it,
 * vertically centred, and presents the pair as an IButtonView. The inner button's Clicked,
 * LongPressed, Pressed and Released events are re-raised from this panel's events with the inner
 * button as sender. Orientation, alignment and Label members read and write the inner button, and
 * the IView members forward to the Panel base.
 */
namespace FENTETRO.Nevo.Views.Buttons
{
    using System;
    using com.fentetro.nevo.render;
    using FENTETRO.Nevo.Controls;
    using FENTETRO.Nevo.Views.Interfaces;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    public class WizardBackButtonView : Panel, IButtonView
    {
        private const int labelOffsetLeft = 5;
        private Button _backButton;
        private Text _label;

        public WizardBackButtonView(NevoTheme theme, string label)
            : base(0, 0)
        {
            if (theme == null)
            {
                throw new ArgumentNullException("theme");
            }

            if (String.IsNullOrWhiteSpace("label"))
            {
                throw new ArgumentNullException("label");
            }

            _backButton = theme.CreateWizardBackButton();
            _backButton.Clicked += OnClicked;
            _backButton.LongPressed += OnLongPressed;
            _backButton.Pressed += OnPressed;
            _backButton.Released += OnReleased;

            _label = new Text(theme.GetFontFor(NevoTheme.Elements.SetupBackButton),label);
            _label.Tint = Color.FromArgb(102,102,102); 

            // The panel is as tall as the taller of button and label; the label is centred in it
            // with integer division, so a 41-pixel button and a 20-pixel label put the label at y
            // = 10.
            var height = new List<Drawable>() {_backButton, _label}.Max(f => f.Height);

            Add(0, 0, _backButton);
            Add(_backButton.Width + labelOffsetLeft, (height - _label.Height) / 2, _label);

            // Width is button, 5-pixel gap, then label; e.g. 60 + 5 + 80 = 145.
            Width = _backButton.Width + labelOffsetLeft + _label.Width;
            Height = height;
        }

        
        #region IButtonView Members

        public Orientation DisplayOrientation
        {
            get
            {
                return _backButton.DisplayOrientation;
            }

            set
            {
                _backButton.DisplayOrientation = value;
            }
        }

        public Alignment HorizontalAlignment
        {
            get
            {
                return _backButton.HorizontalAlignment;
            }

            set
            {
                _backButton.HorizontalAlignment = value;
            }
        }

        /// <summary>
        /// Reads and writes the inner button's label; the Text drawn beside the button is fixed at
        /// construction.
        /// </summary>
        public string Label
        {
            get
            {
                return _backButton.Label;
            }

            set
            {
                _backButton.Label = value;
            }
        }

        public Alignment VerticalAlignment
        {
            get
            {
                return _backButton.VerticalAlignment;
            }

            set
            {
                _backButton.VerticalAlignment = value;
            }
        }

        /// <summary>
        /// Raised from the private relays below; the sender is the inner Button, not this panel.
        /// </summary>
        public event ButtonDelegate Clicked;

        public event ButtonDelegate LongPressed;

        public event ButtonDelegate Pressed;

        public event ButtonDelegate Released;

        #endregion

        #region IView Members

        /// <summary>
        /// Explicit IView members forward to the Panel base members of the same name.
        /// </summary>
        int IView.CenterX
        {
            get
            {
                return base.CenterX;
            }
        }

        int IView.CenterY
        {
            get
            {
                return base.CenterY;
            }
        }

        bool IView.Contains(int x, int y)
        {
            return base.Contains(x, y);
        }

        Panel IView.Parent
        {
            get
            {
                return base.Parent;
            }
        }

        object IView.Tag
        {
            get
            {
                return base.Tag;
            }

            set
            {
                base.Tag = value;
            }
        }

        #endregion

        /// <summary>
        /// Each relay raises the matching event only when a handler is attached.
        /// </summary>
        private void OnClicked(Button sender)
        {
            if (Clicked != null)
            {
                Clicked(sender);
            }
        }

        private void OnLongPressed(Button sender)
        {
            if (LongPressed != null)
            {
                LongPressed(sender);
            }
        }

        private void OnPressed(Button sender)
        {
            if (Pressed != null)
            {
                Pressed(sender);
            }
        }

        private void OnReleased(Button sender)
        {
            if (Released != null)
            {
                Released(sender);
            }
        }
    }
}
