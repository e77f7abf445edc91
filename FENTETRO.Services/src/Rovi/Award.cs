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
    public class Award {
        
        private string awardNameField;
        
        private string categoryField;
        
        private System.Nullable<int> yearField;
        
        private bool wonField;
        
        /// <remarks/>
        public string AwardName {
            get {
                return this.awardNameField;
            }
            set {
                this.awardNameField = value;
            }
        }
        
        /// <remarks/>
        public string Category {
            get {
                return this.categoryField;
            }
            set {
                this.categoryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> Year {
            get {
                return this.yearField;
            }
            set {
                this.yearField = value;
            }
        }
        
        /// <remarks/>
        public bool Won {
            get {
                return this.wonField;
            }
            set {
                this.wonField = value;
            }
        }
    }
}
