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
    public class DvbTriplet {
        
        private string serviceIdsField;
        
        private string tsIdField;
        
        private string onIdField;
        
        /// <remarks/>
        public string ServiceIds {
            get {
                return this.serviceIdsField;
            }
            set {
                this.serviceIdsField = value;
            }
        }
        
        /// <remarks/>
        public string TsId {
            get {
                return this.tsIdField;
            }
            set {
                this.tsIdField = value;
            }
        }
        
        /// <remarks/>
        public string OnId {
            get {
                return this.onIdField;
            }
            set {
                this.onIdField = value;
            }
        }
    }
}
