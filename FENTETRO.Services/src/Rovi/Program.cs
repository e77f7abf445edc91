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
    public class Program {
        
        private Handle programHandleField;
        
        private string seriesIdField;
        
        private string masterTitleField;
        
        private string episodeTitleField;
        
        private string secondaryTitleField;
        
        private string copyTextField;
        
        private string copyTextLanguageField;
        
        private int runtimeField;
        
        private string programTypeField;
        
        private string categoryField;
        
        private string subcategoryField;
        
        private int releaseYearField;
        
        private string seasonField;
        
        private string episodeNumberField;
        
        private int partNumberField;
        
        private int partTotalField;
        
        private int starRatingField;
        
        private string tVRatingField;
        
        private string movieRatingField;
        
        private bool subtitledField;
        
        private string subtitleLanguageField;
        
        private bool letterboxField;
        
        private bool cCField;
        
        private string colorField;
        
        private string[] keywordsField;
        
        private string programLanguageField;
        
        private ProgramCredit[] creditsField;
        
        private Image[] programImagesField;
        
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
        public string MasterTitle {
            get {
                return this.masterTitleField;
            }
            set {
                this.masterTitleField = value;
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
        public string SecondaryTitle {
            get {
                return this.secondaryTitleField;
            }
            set {
                this.secondaryTitleField = value;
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
        public string CopyTextLanguage {
            get {
                return this.copyTextLanguageField;
            }
            set {
                this.copyTextLanguageField = value;
            }
        }
        
        /// <remarks/>
        public int Runtime {
            get {
                return this.runtimeField;
            }
            set {
                this.runtimeField = value;
            }
        }
        
        /// <remarks/>
        public string ProgramType {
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
        public string Subcategory {
            get {
                return this.subcategoryField;
            }
            set {
                this.subcategoryField = value;
            }
        }
        
        /// <remarks/>
        public int ReleaseYear {
            get {
                return this.releaseYearField;
            }
            set {
                this.releaseYearField = value;
            }
        }
        
        /// <remarks/>
        public string Season {
            get {
                return this.seasonField;
            }
            set {
                this.seasonField = value;
            }
        }
        
        /// <remarks/>
        public string EpisodeNumber {
            get {
                return this.episodeNumberField;
            }
            set {
                this.episodeNumberField = value;
            }
        }
        
        /// <remarks/>
        public int PartNumber {
            get {
                return this.partNumberField;
            }
            set {
                this.partNumberField = value;
            }
        }
        
        /// <remarks/>
        public int PartTotal {
            get {
                return this.partTotalField;
            }
            set {
                this.partTotalField = value;
            }
        }
        
        /// <remarks/>
        public int StarRating {
            get {
                return this.starRatingField;
            }
            set {
                this.starRatingField = value;
            }
        }
        
        /// <remarks/>
        public string TVRating {
            get {
                return this.tVRatingField;
            }
            set {
                this.tVRatingField = value;
            }
        }
        
        /// <remarks/>
        public string MovieRating {
            get {
                return this.movieRatingField;
            }
            set {
                this.movieRatingField = value;
            }
        }
        
        /// <remarks/>
        public bool Subtitled {
            get {
                return this.subtitledField;
            }
            set {
                this.subtitledField = value;
            }
        }
        
        /// <remarks/>
        public string SubtitleLanguage {
            get {
                return this.subtitleLanguageField;
            }
            set {
                this.subtitleLanguageField = value;
            }
        }
        
        /// <remarks/>
        public bool Letterbox {
            get {
                return this.letterboxField;
            }
            set {
                this.letterboxField = value;
            }
        }
        
        /// <remarks/>
        public bool CC {
            get {
                return this.cCField;
            }
            set {
                this.cCField = value;
            }
        }
        
        /// <remarks/>
        public string Color {
            get {
                return this.colorField;
            }
            set {
                this.colorField = value;
            }
        }
        
        /// <remarks/>
        public string[] Keywords {
            get {
                return this.keywordsField;
            }
            set {
                this.keywordsField = value;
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
        public ProgramCredit[] Credits {
            get {
                return this.creditsField;
            }
            set {
                this.creditsField = value;
            }
        }
        
        /// <remarks/>
        public Image[] ProgramImages {
            get {
                return this.programImagesField;
            }
            set {
                this.programImagesField = value;
            }
        }
    }
}
