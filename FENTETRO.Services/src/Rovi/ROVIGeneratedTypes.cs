namespace FENTETRO.Services.Rovi {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.rovicorp.com/v9/listings")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class Image {
        
        private string imageUrlField = string.Empty;

        private System.Nullable<ImageUseType> imageUseTypeField;
        
        private System.Nullable<int> imageIdField;
        
        private string imageTitleField;
        
        private string imageCaptionField;
        
        private string objectIdField;
        
        private System.Nullable<ImageObjectType> objectTypeField;
        
        private string objectNameField;
        
        private System.Nullable<bool> relevancyField;
        
        private string imageCreditField;
        
        private System.Nullable<bool> imageCreditDisplayField;
        
        private System.Nullable<float> imageCastWeightField;
        
        private System.Nullable<ImageZoomLevel> imageZoomLevelField;
        
        private System.Nullable<int> imageHeadcountField;
        
        private string imageTypeField;
        
        private System.Nullable<ImageFormat> imageFormatField;
        
        private System.Nullable<int> imageHorizontalResolutionField;
        
        private System.Nullable<int> imageVerticalResolutionField;
        
        private System.Nullable<bool> imageMaintainAspectFlagField;
        
        private System.Nullable<System.DateTime> imageExpiryDateTimeField;
        
        private System.Nullable<System.DateTime> lastUpdateField;
        
        private System.Nullable<int> imageFormatIdField;
        
        private string orientationField;
        
        private string aspectRatioField;
        
        private string imageOwnerField;
        
        private System.Nullable<int> parentImageIdField;
        
        private string programTitleField;
        
        private System.Nullable<float> maxImageScaleField;
        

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
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<ImageUseType> ImageUseType {
            get {
                return this.imageUseTypeField;
            }
            set {
                this.imageUseTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<int> ImageId {
            get {
                return this.imageIdField;
            }
            set {
                this.imageIdField = value;
            }
        }
        
        /// <remarks/>
        public string ImageTitle {
            get {
                return this.imageTitleField;
            }
            set {
                this.imageTitleField = value;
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
        public string ObjectId {
            get {
                return this.objectIdField;
            }
            set {
                this.objectIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<ImageObjectType> ObjectType {
            get {
                return this.objectTypeField;
            }
            set {
                this.objectTypeField = value;
            }
        }
        
        /// <remarks/>
        public string ObjectName {
            get {
                return this.objectNameField;
            }
            set {
                this.objectNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<bool> Relevancy {
            get {
                return this.relevancyField;
            }
            set {
                this.relevancyField = value;
            }
        }
        
        /// <remarks/>
        public string ImageCredit {
            get {
                return this.imageCreditField;
            }
            set {
                this.imageCreditField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<bool> ImageCreditDisplay {
            get {
                return this.imageCreditDisplayField;
            }
            set {
                this.imageCreditDisplayField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<float> ImageCastWeight {
            get {
                return this.imageCastWeightField;
            }
            set {
                this.imageCastWeightField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<ImageZoomLevel> ImageZoomLevel {
            get {
                return this.imageZoomLevelField;
            }
            set {
                this.imageZoomLevelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<int> ImageHeadcount {
            get {
                return this.imageHeadcountField;
            }
            set {
                this.imageHeadcountField = value;
            }
        }
        
        /// <remarks/>
        public string ImageType {
            get {
                return this.imageTypeField;
            }
            set {
                this.imageTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<ImageFormat> ImageFormat {
            get {
                return this.imageFormatField;
            }
            set {
                this.imageFormatField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<int> ImageHorizontalResolution {
            get {
                return this.imageHorizontalResolutionField;
            }
            set {
                this.imageHorizontalResolutionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<int> ImageVerticalResolution {
            get {
                return this.imageVerticalResolutionField;
            }
            set {
                this.imageVerticalResolutionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<bool> ImageMaintainAspectFlag {
            get {
                return this.imageMaintainAspectFlagField;
            }
            set {
                this.imageMaintainAspectFlagField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<System.DateTime> ImageExpiryDateTime {
            get {
                return this.imageExpiryDateTimeField;
            }
            set {
                this.imageExpiryDateTimeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<System.DateTime> LastUpdate {
            get {
                return this.lastUpdateField;
            }
            set {
                this.lastUpdateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<int> ImageFormatId {
            get {
                return this.imageFormatIdField;
            }
            set {
                this.imageFormatIdField = value;
            }
        }
        
        /// <remarks/>
        public string Orientation {
            get {
                return this.orientationField;
            }
            set {
                this.orientationField = value;
            }
        }
        
        /// <remarks/>
        public string AspectRatio {
            get {
                return this.aspectRatioField;
            }
            set {
                this.aspectRatioField = value;
            }
        }
        
        /// <remarks/>
        public string ImageOwner {
            get {
                return this.imageOwnerField;
            }
            set {
                this.imageOwnerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<int> ParentImageId {
            get {
                return this.parentImageIdField;
            }
            set {
                this.parentImageIdField = value;
            }
        }
        
        /// <remarks/>
        public string ProgramTitle {
            get {
                return this.programTitleField;
            }
            set {
                this.programTitleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public System.Nullable<float> MaxImageScale {
            get {
                return this.maxImageScaleField;
            }
            set {
                this.maxImageScaleField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.rovicorp.com/v9/listings")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ParentalRating {
        
        private string ratingTypeField;
        
        private string ratingField;
        
        private string[] reasonsField;
        
        private string countryCodeField;
        

        /// <remarks/>
        public string RatingType {
            get {
                return this.ratingTypeField;
            }
            set {
                this.ratingTypeField = value;
            }
        }
        
        /// <remarks/>
        public string Rating {
            get {
                return this.ratingField;
            }
            set {
                this.ratingField = value;
            }
        }
        
        /// <remarks/>
        public string[] Reasons {
            get {
                return this.reasonsField;
            }
            set {
                this.reasonsField = value;
            }
        }
        
        /// <remarks/>
        public string CountryCode {
            get {
                return this.countryCodeField;
            }
            set {
                this.countryCodeField = value;
            }
        }
    }
}
