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
    public class CelebrityCredit {
        
        private Handle creditHandleField;
        
        private Handle programHandleField;
        
        private string seriesIdField;
        
        private string titleField;
        
        private string episodeTitleField;
        
        private ProgramType programTypeField;
        
        private string categoryField;
        
        private string releaseYearField;
        
        private string creditNameField;
        
        private string partNameField;
        
        private string creditTypeField;
        
        private System.Nullable<int> startYearField;
        
        private System.Nullable<int> endYearField;
        
        private string copyTextField;
        
        private Image imageField;
        
        private System.Nullable<int> starRatingField;
        
        private ParentalRating[] parentalRatingsField;
        
        private string programLanguageField;
        
        private CopyTextSource copyTextSourceField;
        
        private System.Nullable<System.DateTime> firstAirDateField;
        
        private System.Nullable<System.DateTime> lastAirDateField;
        
        private int numberOfEpisodesField;
        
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
        public string SeriesId {
            get {
                return this.seriesIdField;
            }
            set {
                this.seriesIdField = value;
            }
        }
        
        /// <remarks/>
        public string Title {
            get {
                return this.titleField;
            }
            set {
                this.titleField = value;
            }
        }
        
        /// <remarks/>
        public string EpisodeTitle {
            get {
                return this.episodeTitleField;
            }
            set {
                this.episodeTitleField = value;
            }
        }
        
        /// <remarks/>
        public ProgramType ProgramType {
            get {
                return this.programTypeField;
            }
            set {
                this.programTypeField = value;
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
        public string ReleaseYear {
            get {
                return this.releaseYearField;
            }
            set {
                this.releaseYearField = value;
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
        public string PartName {
            get {
                return this.partNameField;
            }
            set {
                this.partNameField = value;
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
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> StartYear {
            get {
                return this.startYearField;
            }
            set {
                this.startYearField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> EndYear {
            get {
                return this.endYearField;
            }
            set {
                this.endYearField = value;
            }
        }
        
        /// <remarks/>
        public string CopyText {
            get {
                return this.copyTextField;
            }
            set {
                this.copyTextField = value;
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
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> StarRating {
            get {
                return this.starRatingField;
            }
            set {
                this.starRatingField = value;
            }
        }
        
        /// <remarks/>
        public ParentalRating[] ParentalRatings {
            get {
                return this.parentalRatingsField;
            }
            set {
                this.parentalRatingsField = value;
            }
        }
        
        /// <remarks/>
        public string ProgramLanguage {
            get {
                return this.programLanguageField;
            }
            set {
                this.programLanguageField = value;
            }
        }
        
        /// <remarks/>
        public CopyTextSource CopyTextSource {
            get {
                return this.copyTextSourceField;
            }
            set {
                this.copyTextSourceField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> FirstAirDate {
            get {
                return this.firstAirDateField;
            }
            set {
                this.firstAirDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<System.DateTime> LastAirDate {
            get {
                return this.lastAirDateField;
            }
            set {
                this.lastAirDateField = value;
            }
        }
        
        /// <remarks/>
        public int NumberOfEpisodes {
            get {
                return this.numberOfEpisodesField;
            }
            set {
                this.numberOfEpisodesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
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
