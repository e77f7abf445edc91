/*
 * Button view drawn as a 200 by 50 black rectangle under a text label, passing a single shape to
 * Button. All IButtonView and IView members are explicit implementations that go straight to
 * Button and keep no state here.
 */
namespace FENTETRO.Nevo.Views.Buttons
{
    using System;
    using System.Linq;
    using FENTETRO.Nevo.Views.Interfaces;
    using com.fentetro.nevo.render;
    using System.Drawing;

    public class CodeSetTestButtonWorkedView : Button, IButtonView, IView 
    {
        /// <summary>
        /// A new Shape is made for each instance, so backgrounds are not shared between buttons.
        /// </summary>
        public CodeSetTestButtonWorkedView(GLFont font, string label)
            : base(new Shape(200, 50, ShapeType.Rectangle, Color.Black), font, label)
        {
        }

        /// <summary>
        /// Orientation and both alignments are read and written on Button itself, so setting them
        /// through the interface has the same effect as setting them directly.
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
        /// The four events relay add and remove to Button, so subscribing through the interface or
        /// directly reaches the same handler list.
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

        /// <summary>
        /// Hit testing uses Button's Contains with the coordinates unchanged.
        /// </summary>
        bool IView.Contains(int x, int y)
        {
            return base.Contains(x, y);
        }
    }
}
