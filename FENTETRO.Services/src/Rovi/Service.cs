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
    public class Service {
        
        private int serviceIdField;
        
        private string nameField;
        
        private string typeField;
        
        private string serviceClassField;
        
        private string cityField;
        
        private string mSOField;
        
        private string mSOIDField;
        
        private string systemNameField;
        
        private TimeZoneInfo[] timeZonesField;
        
        /// <remarks/>
        public int ServiceId {
            get {
                return this.serviceIdField;
            }
            set {
                this.serviceIdField = value;
            }
        }
        
        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        /// <remarks/>
        public string ServiceClass {
            get {
                return this.serviceClassField;
            }
            set {
                this.serviceClassField = value;
            }
        }
        
        /// <remarks/>
        public string City {
            get {
                return this.cityField;
            }
            set {
                this.cityField = value;
            }
        }
        
        /// <remarks/>
        public string MSO {
            get {
                return this.mSOField;
            }
            set {
                this.mSOField = value;
            }
        }
        
        /// <remarks/>
        public string MSOID {
            get {
                return this.mSOIDField;
            }
            set {
                this.mSOIDField = value;
            }
        }
        
        /// <remarks/>
        public string SystemName {
            get {
                return this.systemNameField;
            }
            set {
                this.systemNameField = value;
            }
        }
        
        /// <remarks/>
        public TimeZoneInfo[] TimeZones {
            get {
                return this.timeZonesField;
            }
            set {
                this.timeZonesField = value;
            }
        }
    }
}
