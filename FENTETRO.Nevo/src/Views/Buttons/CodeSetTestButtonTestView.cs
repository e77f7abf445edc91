/*
 * Button view that shows a blue rectangle when up and a yellow one when pressed, with a text label
 * built from the given font. Every interface property, event and Contains call is passed unchanged
 * to Button, so the class adds only its choice of drawables.
 */
namespace FENTETRO.Nevo.Views.Buttons
{
    using System;
    using System.Linq;
    using com.fentetro.nevo.render;
    using System.Drawing;
    using FENTETRO.Nevo.Views.Interfaces;

    public class CodeSetTestButtonTestView : Button, IButtonView, IView 
    {
        /// <summary>
        /// Static, so every instance of this class is handed the same up Shape object, and anything
        /// that changes it changes it for all of them.
        /// </summary>
        private static Drawable up = new Shape(200, 50, ShapeType.Rectangle, Color.Blue);
        /// <summary>
        /// Shared by all instances in the same way as up, and passed as the pressed drawable.
        /// </summary>
        private static Drawable down = new Shape(200, 50, ShapeType.Rectangle, Color.Yellow);

        /// <summary>
        /// Unlike the single-shape constructors of the other button views, this calls the base with
        /// separate up and down drawables, null for the third argument, and a Text built from font
        /// and label.
        /// </summary>
        public CodeSetTestButtonTestView(GLFont font, string label) : base(up, down, null, new Text(font, label))
        {
        }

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
        /// Handlers added through IButtonView land on the Button event, so they fire alongside any
        /// handlers added directly.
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
        /// The IView members are direct reads of Button state, and none of them is cached here.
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
