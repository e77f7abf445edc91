/*
 * A button that carries a function id, widens its up and down drawables to fit whatever label it
 * is given, and raises its own typed Pressed event after the base press handling runs.
 */
using com.fentetro.nevo.render;

namespace FENTETRO.Nevo.Controllers
{
    public class CodeSetTestButton : Button
    {


        public CodeSetTestButton(int functionId, Drawable u, Drawable d, Drawable i, Text text)
            : base(u, d, i, text)
        {
            FunctionId = functionId;
        }

        public int? FunctionId { get; private set; }

        public override string Label
        {
            get { return base.Label; }
            set
            {
                base.Label = value;

                // The up width is the label width plus 30, so a label 100 wide gives a drawable
                // 130 wide; the down drawable copies that width so both states stay the same size.
                _up.Width = _label.Width + 30;
                _down.Width = _up.Width;
            }
        }

        protected override void FirePressedEvent(int x, int y)
        {
            base.FirePressedEvent(x, y);

            if (Pressed != null)
                Pressed(this);
        }

        public event PressedEventHandler Pressed;

        public delegate void PressedEventHandler(CodeSetTestButton sender);
    }
}
