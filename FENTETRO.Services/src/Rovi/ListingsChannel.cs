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
    public class ListingsChannel {
        
        private int sourceIdField;
        
        private string channelField;
        
        private string virtualChannelNumberField;
        
        private string displayNameField;
        
        private SourceType sourceTypeField;
        
        private string fullNameField;
        
        private string serviceTypeField;
        
        private SourceAttributeType[] sourceAttributeTypesField;
        
        private Image[] channelImagesField;
        
        /// <remarks/>
        public int SourceId {
            get {
                return this.sourceIdField;
            }
            set {
                this.sourceIdField = value;
            }
        }
        
        /// <remarks/>
        public string Channel {
            get {
                return this.channelField;
            }
            set {
                this.channelField = value;
            }
        }
        
        /// <remarks/>
        public string VirtualChannelNumber {
            get {
                return this.virtualChannelNumberField;
            }
            set {
                this.virtualChannelNumberField = value;
            }
        }
        
        /// <remarks/>
        public string DisplayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
        
        /// <remarks/>
        public SourceType SourceType {
            get {
                return this.sourceTypeField;
            }
            set {
                this.sourceTypeField = value;
            }
        }
        
        /// <remarks/>
        public string FullName {
            get {
                return this.fullNameField;
            }
            set {
                this.fullNameField = value;
            }
        }
        
        /// <remarks/>
        public string ServiceType {
            get {
                return this.serviceTypeField;
            }
            set {
                this.serviceTypeField = value;
            }
        }
        
        /// <remarks/>
        public SourceAttributeType[] SourceAttributeTypes {
            get {
                return this.sourceAttributeTypesField;
            }
            set {
                this.sourceAttributeTypesField = value;
            }
        }
        
        /// <remarks/>
        public Image[] ChannelImages {
            get {
                return this.channelImagesField;
            }
            set {
                this.channelImagesField = value;
            }
        }
    }
}
