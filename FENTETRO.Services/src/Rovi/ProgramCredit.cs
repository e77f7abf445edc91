using System;
using System.Web.Services;
using System.Diagnostics;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.ComponentModel;

namespace FENTETRO.Services.Rovi {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.rovicorp.com/v9/listings")]
    public class ProgramCredit {
        
        private Handle creditHandleField;
        
        private Handle programHandleField;
        
        private string creditNameField;
        
        private string creditTypeField;
        
        private Image imageField;
        
        private int dataAvailabilityFlagsField;
        
        /// <remarks/>
        public Handle CreditHandle {
            get {
                return this.creditHandleField;
            }
            set {
                this.creditHandleField = value;
            }
        }
        
        /// <remarks/>
        public Handle ProgramHandle {
            get {
                return this.programHandleField;
            }
            set {
                this.programHandleField = value;
            }
        }
        
        /// <remarks/>
        public string CreditName {
            get {
                return this.creditNameField;
            }
            set {
                this.creditNameField = value;
            }
        }
        
        /// <remarks/>
        public string CreditType {
            get {
                return this.creditTypeField;
            }
            set {
                this.creditTypeField = value;
            }
        }
        
        /// <remarks/>
        public Image Image {
            get {
                return this.imageField;
            }
            set {
                this.imageField = value;
            }
        }
        
        /// <remarks/>
        public int DataAvailabilityFlags {
            get {
                return this.dataAvailabilityFlagsField;
            }
            set {
                this.dataAvailabilityFlagsField = value;
            }
        }
    }
}
