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
    public class Celebrity {
        
        private Handle creditHandleField;
        
        private string creditNameField;
        
        private string firstNameField;
        
        private string lastNameField;
        
        private string birthNameField;
        
        private string birthPlaceField;
        
        private string dateOfBirthField;
        
        private string dateOfDeathField;
        
        private string genderField;
        
        private string zodiacField;
        
        private string professionField;
        
        private string highSchoolField;
        
        private string collegeField;
        
        private string descriptionField;
        
        private Factsheet[] factsheetsField;
        
        private Award[] awardsField;
        
        private AKA[] aKAsField;
        
        private Relative[] relativesField;
        
        private CelebrityCredit[] creditsField;
        
        private Image[] imagesField;
        
        private bool isCelebrityField;
        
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
        public string CreditName {
            get {
                return this.creditNameField;
            }
            set {
                this.creditNameField = value;
            }
        }
        
        /// <remarks/>
        public string FirstName {
            get {
                return this.firstNameField;
            }
            set {
                this.firstNameField = value;
            }
        }
        
        /// <remarks/>
        public string LastName {
            get {
                return this.lastNameField;
            }
            set {
                this.lastNameField = value;
            }
        }
        
        /// <remarks/>
        public string BirthName {
            get {
                return this.birthNameField;
            }
            set {
                this.birthNameField = value;
            }
        }
        
        /// <remarks/>
        public string BirthPlace {
            get {
                return this.birthPlaceField;
            }
            set {
                this.birthPlaceField = value;
            }
        }
        
        /// <remarks/>
        public string DateOfBirth {
            get {
                return this.dateOfBirthField;
            }
            set {
                this.dateOfBirthField = value;
            }
        }
        
        /// <remarks/>
        public string DateOfDeath {
            get {
                return this.dateOfDeathField;
            }
            set {
                this.dateOfDeathField = value;
            }
        }
        
        /// <remarks/>
        public string Gender {
            get {
                return this.genderField;
            }
            set {
                this.genderField = value;
            }
        }
        
        /// <remarks/>
        public string Zodiac {
            get {
                return this.zodiacField;
            }
            set {
                this.zodiacField = value;
            }
        }
        
        /// <remarks/>
        public string Profession {
            get {
                return this.professionField;
            }
            set {
                this.professionField = value;
            }
        }
        
        /// <remarks/>
        public string HighSchool {
            get {
                return this.highSchoolField;
            }
            set {
                this.highSchoolField = value;
            }
        }
        
        /// <remarks/>
        public string College {
            get {
                return this.collegeField;
            }
            set {
                this.collegeField = value;
            }
        }
        
        /// <remarks/>
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                this.descriptionField = value;
            }
        }
        
        /// <remarks/>
        public Factsheet[] Factsheets {
            get {
                return this.factsheetsField;
            }
            set {
                this.factsheetsField = value;
            }
        }
        
        /// <remarks/>
        public Award[] Awards {
            get {
                return this.awardsField;
            }
            set {
                this.awardsField = value;
            }
        }
        
        /// <remarks/>
        public AKA[] AKAs {
            get {
                return this.aKAsField;
            }
            set {
                this.aKAsField = value;
            }
        }
        
        /// <remarks/>
        public Relative[] Relatives {
            get {
                return this.relativesField;
            }
            set {
                this.relativesField = value;
            }
        }
        
        /// <remarks/>
        public CelebrityCredit[] Credits {
            get {
                return this.creditsField;
            }
            set {
                this.creditsField = value;
            }
        }
        
        /// <remarks/>
        public Image[] Images {
            get {
                return this.imagesField;
            }
            set {
                this.imagesField = value;
            }
        }
        
        /// <remarks/>
        public bool IsCelebrity {
            get {
                return this.isCelebrityField;
            }
            set {
                this.isCelebrityField = value;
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
