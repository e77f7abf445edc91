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
    public class ListingsAiring {
        
        private string programIdField;
        
        private string seriesIdField;
        
        private System.Nullable<int> instanceIdField;
        
        private bool unknownInstanceField;
        
        private string uPIdField;
        
        private string tVObjectIdField;
        
        private string titleField;
        
        private string episodeTitleField;
        
        private string copyField;
        
        private System.DateTime airingTimeField;
        
        private int durationField;
        
        private ColorType colorField;
        
        private AiringType airingTypeField;
        
        private ShowingType showingTypeField;
        
        private bool ccField;
        
        private bool letterBoxField;
        
        private bool stereoField;
        
        private bool hdField;
        
        private bool sAPField;
        
        private string tVRatingField;
        
        private string movieRatingField;
        
        private bool dolbyField;
        
        private bool dSSField;
        
        private HighDefinitionLevel hDLevelField;
        
        private bool sportsField;
        
        private bool dVSField;
        
        private string categoryField;
        
        private string subcategoryField;
        
        private int sourceIdField;
        
        private string channelField;
        
        private string callLettersField;
        
        private string sourceDisplayNameField;
        
        private string sourceLongNameField;
        
        private bool tiVoSupportedField;
        
        private int parentNetworkIdField;
        
        private bool iconAvailableField;
        
        private int serviceIdField;
        
        private CopyTextSource copyTextSourceField;
        
        private DvbTriplet dvbTripletField;
        
        private ProgramImage programImageField;
        
        private bool slField;
        
        private bool subtitlesField;
        
        /// <remarks/>
        public string ProgramId {
            get {
                return this.programIdField;
            }
            set {
                this.programIdField = value;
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
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.Nullable<int> InstanceId {
            get {
                return this.instanceIdField;
            }
            set {
                this.instanceIdField = value;
            }
        }
        
        /// <remarks/>
        public bool UnknownInstance {
            get {
                return this.unknownInstanceField;
            }
            set {
                this.unknownInstanceField = value;
            }
        }
        
        /// <remarks/>
        public string UPId {
            get {
                return this.uPIdField;
            }
            set {
                this.uPIdField = value;
            }
        }
        
        /// <remarks/>
        public string TVObjectId {
            get {
                return this.tVObjectIdField;
            }
            set {
                this.tVObjectIdField = value;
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
        public string Copy {
            get {
                return this.copyField;
            }
            set {
                this.copyField = value;
            }
        }
        
        /// <remarks/>
        public System.DateTime AiringTime {
            get {
                return this.airingTimeField;
            }
            set {
                this.airingTimeField = value;
            }
        }
        
        /// <remarks/>
        public int Duration {
            get {
                return this.durationField;
            }
            set {
                this.durationField = value;
            }
        }
        
        /// <remarks/>
        public ColorType Color {
            get {
                return this.colorField;
            }
            set {
                this.colorField = value;
            }
        }
        
        /// <remarks/>
        public AiringType AiringType {
            get {
                return this.airingTypeField;
            }
            set {
                this.airingTypeField = value;
            }
        }
        
        /// <remarks/>
        public ShowingType ShowingType {
            get {
                return this.showingTypeField;
            }
            set {
                this.showingTypeField = value;
            }
        }
        
        /// <remarks/>
        public bool CC {
            get {
                return this.ccField;
            }
            set {
                this.ccField = value;
            }
        }
        
        /// <remarks/>
        public bool LetterBox {
            get {
                return this.letterBoxField;
            }
            set {
                this.letterBoxField = value;
            }
        }
        
        /// <remarks/>
        public bool Stereo {
            get {
                return this.stereoField;
            }
            set {
                this.stereoField = value;
            }
        }
        
        /// <remarks/>
        public bool HD {
            get {
                return this.hdField;
            }
            set {
                this.hdField = value;
            }
        }
        
        /// <remarks/>
        public bool SAP {
            get {
                return this.sAPField;
            }
            set {
                this.sAPField = value;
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
        public bool Dolby {
            get {
                return this.dolbyField;
            }
            set {
                this.dolbyField = value;
            }
        }
        
        /// <remarks/>
        public bool DSS {
            get {
                return this.dSSField;
            }
            set {
                this.dSSField = value;
            }
        }
        
        /// <remarks/>
        public HighDefinitionLevel HDLevel {
            get {
                return this.hDLevelField;
            }
            set {
                this.hDLevelField = value;
            }
        }
        
        /// <remarks/>
        public bool Sports {
            get {
                return this.sportsField;
            }
            set {
                this.sportsField = value;
            }
        }
        
        /// <remarks/>
        public bool DVS {
            get {
                return this.dVSField;
            }
            set {
                this.dVSField = value;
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
        public string CallLetters {
            get {
                return this.callLettersField;
            }
            set {
                this.callLettersField = value;
            }
        }
        
        /// <remarks/>
        public string SourceDisplayName {
            get {
                return this.sourceDisplayNameField;
            }
            set {
                this.sourceDisplayNameField = value;
            }
        }
        
        /// <remarks/>
        public string SourceLongName {
            get {
                return this.sourceLongNameField;
            }
            set {
                this.sourceLongNameField = value;
            }
        }
        
        /// <remarks/>
        public bool TiVoSupported {
            get {
                return this.tiVoSupportedField;
            }
            set {
                this.tiVoSupportedField = value;
            }
        }
        
        /// <remarks/>
        public int ParentNetworkId {
            get {
                return this.parentNetworkIdField;
            }
            set {
                this.parentNetworkIdField = value;
            }
        }
        
        /// <remarks/>
        public bool IconAvailable {
            get {
                return this.iconAvailableField;
            }
            set {
                this.iconAvailableField = value;
            }
        }
        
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
        public CopyTextSource CopyTextSource {
            get {
                return this.copyTextSourceField;
            }
            set {
                this.copyTextSourceField = value;
            }
        }
        
        /// <remarks/>
        public DvbTriplet DvbTriplet {
            get {
                return this.dvbTripletField;
            }
            set {
                this.dvbTripletField = value;
            }
        }
        
        /// <remarks/>
        public ProgramImage ProgramImage {
            get {
                return this.programImageField;
            }
            set {
                this.programImageField = value;
            }
        }
        
        /// <remarks/>
        public bool SL {
            get {
                return this.slField;
            }
            set {
                this.slField = value;
            }
        }
        
        /// <remarks/>
        public bool Subtitles {
            get {
                return this.subtitlesField;
            }
            set {
                this.subtitlesField = value;
            }
        }
    }
}
