/*
 * Button view with a 200 by 100 green rectangle, twice the height of the other button views in
 * this folder, behind a text label. The class keeps no state. Its explicit IButtonView and IView
 * members hand every get, set, subscription and hit test to the matching Button member.
 */
namespace FENTETRO.Nevo.Views.Buttons
{
    using System;
    using System.Linq;
    using com.fentetro.nevo.render;
    using System.Drawing;
    using FENTETRO.Nevo.Views.Interfaces;

    public class CodeSetTestUserButtonView : Button, IButtonView, IView 
    {
        /// <summary>
        /// Only the shape differs from ButtonLinkView. The font and label go to Button as given.
        /// </summary>
        public CodeSetTestUserButtonView(GLFont font, string label) : base(new Shape(200, 100, ShapeType.Rectangle, Color.Green), font, label)
        {
        }

        /// <summary>
        /// This is an explicit implementation, so it is visible only through IButtonView, and the
        /// value lives in Button.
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
        /// Handlers attached through the interface end up on Button's own event, so they fire
        /// together with any handlers added directly.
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
        /// CenterX, CenterY and Parent can only be read through IView, and each is read from
        /// Button.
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

        /// <summary>
        /// Tag can be read and written through IView and is stored on Button, so both paths see the
        /// same object.
        /// </summary>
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
