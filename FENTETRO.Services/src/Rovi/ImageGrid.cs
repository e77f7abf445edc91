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
    public class ImageGrid {
        
        private System.Nullable<ImageObjectType> objectTypeField;
        
        private System.Nullable<ImageFormat> imageFormatField;
        
        private System.Nullable<System.DateTime> imageExpiryDateTimeField;
        
        private System.Nullable<System.DateTime> lastUpdateField;
        
        private string imageUrlField;
        
        private int imageIdField;
        
        private string imageTitleField;
        
        private string imageCaptionField;
        
        private string objectIdField;
        
        private string objectNameField;
        
        private string imageCreditField;
        
        private bool imageCreditDisplayField;
        
        private string imageTypeField;
        
        private int imageHorizontalResolutionField;
        
        private int imageVerticalResolutionField;
        
        private int imageFormatIdField;
        
        private string aspectRatioField;
        
        private string imageOwnerField;
        
        private int parentImageIdField;
        
        private string programTitleField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<ImageObjectType> ObjectType {
            get {
                return this.objectTypeField;
            }
            set {
                this.objectTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<ImageFormat> ImageFormat {
            get {
                return this.imageFormatField;
            }
            set {
                this.imageFormatField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> ImageExpiryDateTime {
            get {
                return this.imageExpiryDateTimeField;
            }
            set {
                this.imageExpiryDateTimeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> LastUpdate {
            get {
                return this.lastUpdateField;
            }
            set {
                this.lastUpdateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ImageUrl {
            get {
                return this.imageUrlField;
            }
            set {
                this.imageUrlField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ImageId {
            get {
                return this.imageIdField;
            }
            set {
                this.imageIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ImageTitle {
            get {
                return this.imageTitleField;
            }
            set {
                this.imageTitleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ImageCaption {
            get {
                return this.imageCaptionField;
            }
            set {
                this.imageCaptionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ObjectId {
            get {
                return this.objectIdField;
            }
            set {
                this.objectIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ObjectName {
            get {
                return this.objectNameField;
            }
            set {
                this.objectNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ImageCredit {
            get {
                return this.imageCreditField;
            }
            set {
                this.imageCreditField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ImageCreditDisplay {
            get {
                return this.imageCreditDisplayField;
            }
            set {
                this.imageCreditDisplayField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ImageType {
            get {
                return this.imageTypeField;
            }
            set {
                this.imageTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ImageHorizontalResolution {
            get {
                return this.imageHorizontalResolutionField;
            }
            set {
                this.imageHorizontalResolutionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ImageVerticalResolution {
            get {
                return this.imageVerticalResolutionField;
            }
            set {
                this.imageVerticalResolutionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ImageFormatId {
            get {
                return this.imageFormatIdField;
            }
            set {
                this.imageFormatIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string AspectRatio {
            get {
                return this.aspectRatioField;
            }
            set {
                this.aspectRatioField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ImageOwner {
            get {
                return this.imageOwnerField;
            }
            set {
                this.imageOwnerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int ParentImageId {
            get {
                return this.parentImageIdField;
            }
            set {
                this.parentImageIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ProgramTitle {
            get {
                return this.programTitleField;
            }
            set {
                this.programTitleField = value;
            }
        }
    }
}
