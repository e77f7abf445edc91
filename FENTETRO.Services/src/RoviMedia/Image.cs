using System;
using System.Web.Services;
using System.Diagnostics;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.ComponentModel;

namespace FENTETRO.Services.RoviMedia {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.rovicorp.com/v9/richMediaService")]
    public class Image {
        
        private string imageUrlField;
        
        private string imageCaptionField;
        
        private System.Nullable<int> imageHorizontalResolutionField;
        
        private System.Nullable<int> imageVerticalResolutionField;
        
        /// <remarks/>
        public string ImageUrl {
            get {
                return this.imageUrlField;
            }
            set {
                this.imageUrlField = value;
            }
        }
        
        /// <remarks/>
        public string ImageCaption {
            get {
                return this.imageCaptionField;
            }
            set {
                this.imageCaptionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> ImageHorizontalResolution {
            get {
                return this.imageHorizontalResolutionField;
            }
            set {
                this.imageHorizontalResolutionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> ImageVerticalResolution {
            get {
                return this.imageVerticalResolutionField;
            }
            set {
                this.imageVerticalResolutionField = value;
            }
        }
    }
}
