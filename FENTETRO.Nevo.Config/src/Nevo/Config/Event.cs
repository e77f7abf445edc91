/*
 * An XML-serializable action attached to a Control, made of an anchor, macro id, parameters, pick
 * and verb. Every setter that changes a value calls Promote. Promote asks the parent Control to
 * promote itself unless there is no parent or the parent already has overrides. Parent is excluded
 * from XML, so a deserialized event has no parent until one is assigned.
 */
using System.Xml;
using System.Xml.Serialization;

namespace FENTETRO.Nevo.Config
{
    [XmlRoot("Event")]
    public class Event
    {
        private Anchor _Anchor;
        /// <summary>
        /// -1 is the starting value before any macro id is assigned.
        /// </summary>
        private int _MacroId = -1;
        private string _Parameters, _Pick;
        private Verb _Verb;

        [XmlElement("Anchor")]
        public Anchor Anchor
        {
            get
            {
                return _Anchor;
            }
            set
            {
                // Assigning the same value is ignored, so it never triggers a promotion; the other
                // setters follow the same rule.
                if (_Anchor != value)
                {
                    _Anchor = value;
                    Promote();
                }
            }
        }

        [XmlElement("MacroId")]
        public int MacroId
        {
            get
            {
                return _MacroId;
            }
            set
            {
                if (_MacroId != value)
                {
                    _MacroId = value;
                    Promote();
                }
            }
        }

        [XmlElement("Parameters")]
        public string Paramaters
        {
            get
            {
                return _Parameters;
            }
            set
            {
                if (_Parameters != value)
                {
                    _Parameters = value;
                    Promote();
                }
            }
        }

        [XmlIgnore]
        public Control Parent
        {
            get;
            set;
        }

        [XmlElement("Pick")]
        public string Pick
        {
            get
            {
                return _Pick;
            }
            set
            {
                if (_Pick != value)
                {
                    _Pick = value;
                    Promote();
                }
            }
        }

        [XmlElement("Verb")]
        public Verb Verb
        {
            get
            {
                return _Verb;
            }
            set
            {
                if (_Verb != value)
                {
                    _Verb = value;
                    Promote();
                }
            }
        }

        private void Promote()
        {
            // Once the parent has overrides, it is not promoted again.
            if (Parent == null || Parent.HasOverrides)
                return;

            Parent.Promote();
        }
    }
}
