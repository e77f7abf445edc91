/*
 * Button view with a fixed 200 by 50 blue rectangle behind a text label, exposed through
 * IButtonView and IView. Its explicit interface members keep no state of their own. Each property,
 * event and Contains call is handed to the same member on Button, so code that holds the view only
 * as an interface still reads and changes the underlying button.
 */
namespace FENTETRO.Nevo.Views.Buttons
{
    using System;
    using System.Linq;
    using com.fentetro.nevo.render;
    using FENTETRO.Nevo.Views.Interfaces;
    using System.Drawing;

    public class ButtonLinkView : Button, IButtonView, IView
    {
        /// <summary>
        /// A new Shape is created for each instance, so no two buttons of this class share a
        /// background object.
        /// </summary>
        public ButtonLinkView(GLFont font, string label)
            : base(new Shape(200, 50, ShapeType.Rectangle, Color.Blue), font, label)
        {
            
        }

        /// <summary>
        /// Explicit implementations are reachable only through an IButtonView or IView reference.
        /// Through a plain ButtonLinkView reference the Button members are used directly.
        /// </summary>
        Orientation IButtonView.DisplayOrientation
        {
            get
            {
                return base.DisplayOrientation;
            }
            set
            {
                base.DisplayOrientation = value;
            }
        }

        Alignment IButtonView.HorizontalAlignment
        {
            get
            {
                return base.HorizontalAlignment;
            }
            set
            {
                base.HorizontalAlignment = value;
            }
        }

        Alignment IButtonView.VerticalAlignment
        {
            get
            {
                return base.VerticalAlignment;
            }
            set
            {
                base.VerticalAlignment = value;
            }
        }

        /// <summary>
        /// Adding or removing a handler through the interface acts on the Button event itself, so
        /// handlers added either way fire together.
        /// </summary>
        event ButtonDelegate IButtonView.Pressed
        {
            add
            {
                base.Pressed += value;
            }
            remove
            {
                base.Pressed -= value;
            }
        }

        event ButtonDelegate IButtonView.Released
        {
            add
            {
                base.Released += value;
            }
            remove
            {
                base.Released -= value;
            }
        }

        event ButtonDelegate IButtonView.Clicked
        {
            add
            {
                base.Clicked += value;
            }
            remove
            {
                base.Clicked -= value;
            }
        }

        event ButtonDelegate IButtonView.LongPressed
        {
            add
            {
                base.LongPressed += value;
            }
            remove
            {
                base.LongPressed -= value;
            }
        }

        /// <summary>
        /// IView exposes the centre and the parent as get-only, so this view offers no way to set
        /// them through the interface.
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

        bool IView.Contains(int x, int y)
        {
            return base.Contains(x, y);
        }
    }
}
