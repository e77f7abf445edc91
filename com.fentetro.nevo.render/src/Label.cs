/*
 * Panel that holds one clipped Text child, places it horizontally by an alignment, and always
 * centers it vertically. The first constructor fits the given text to the label width with
 * truncation, the second sizes the label to the text, and the third builds a non-truncating Text
 * from a string and a font. The value, alignment and color accessors work through the child, and
 * the value and alignment setters reposition it.
 */
using System;
using System.Drawing;

namespace com.fentetro.nevo.render
{
    public class Label : Panel
    {
        protected Text _text = null;
        /// <summary>
        /// Defaults to Center; the string constructor replaces it with its alignment argument.
        /// </summary>
        protected Alignment _LabelAlignnment = Alignment.Center;

        public Label(Text text,int width,int height): base(width, height)
        {
            this.ClipControls = true;
            _text = text;
            if (_text != null)
            {
                _text.Truncate = true;
                _text.Width = width;
                _text.Justification = _LabelAlignnment;
                AdjustTextPosition();
                Add(_text.X, _text.Y, _text);
            }
        }

        public Label(Text text):base(text.Width,text.Height)
        {
            this.ClipControls = true;
            _text = text;
            if (_text != null)
            {
                _text.Truncate = true;
                _text.Justification = _LabelAlignnment;
                AdjustTextPosition();
                Add(_text.X, _text.Y, _text);
            }
        }

        public Label(string text, GLFont font, int width, int height, Alignment alignment = Alignment.Center)
            : base(width, height)
        {
            this.ClipControls = true;
            _text = new Text(font, text,width);
            _text.Truncate = false;
            _text.Justification = _LabelAlignnment = alignment;
            AdjustTextPosition();
            Add(_text.X, _text.Y, _text);
        }

        public Alignment LabelAlignnment
        {
            get { return _LabelAlignnment; }
            // Justification and position are updated together, so the text's own alignment and its
            // placement agree.
            set { _LabelAlignnment = value; if (_text != null) { _text.Justification = value; } AdjustTextPosition(); }
        }

        public Color TextColor
        {
            get { if (_text != null) { return _text.Tint; } return Color.Transparent; }
            set { if (_text != null) { _text.Tint = value; } }
        }

        public bool Truncate
        {
            get { return _text != null ? _text.Truncate : false; }
            set { if (_text != null) { _text.Truncate = value; } }
        }

        public String Value
        {
            get { if (_text != null) { return _text.Value; } return String.Empty; }
            // A new value can change the text's size, so the text is placed again. These accessors
            // fall back to defaults when there is no child text.
            set { if (_text != null) { _text.Value = value; AdjustTextPosition(); } }
        }

        /// <summary>
        /// Vertically, the centers always match. Near uses XOffset, and Far aligns the right edges:
        /// for example, label width 200 and text width 120 give x 80.
        /// </summary>
        public void AdjustTextPosition()
        {
            if (_text != null)
            {
                int xpos = 0;
                int ypos = CenterY - (_text.CenterY);
                
                switch (LabelAlignnment)
                {
                    case Alignment.Near:
                        xpos = this.XOffset;
                        break;
                    case Alignment.Center:
                        xpos = CenterX - (_text.CenterX);
                        break;
                    case Alignment.Far:
                        xpos = Width - (_text.Width);       
                        break;       
                }
                _text.X = xpos;
                _text.Y = ypos;
            }
        }
        
        public override bool Draw(int deltaMs)
        {
            return base.Draw(deltaMs);
        }
        
        /// <summary>
        /// Passed to the child text; ignored when there is none.
        /// </summary>
        public void SetMaxLines(int lines)
        {
            if(_text != null)
            {
                _text.SetMaxLines(lines);
            }
        }
    }
}
