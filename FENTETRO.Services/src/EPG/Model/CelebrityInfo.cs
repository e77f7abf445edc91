using System;
using System.Linq;

using FENTETRO.NevoCommon.Utils;

using FENTETRO.Services.Rovi;

namespace FENTETRO.Services.EPG.Model
{
    /// <summary>
    /// Details of one cast or crew member from a celebrity-details result. The text fields keep
    /// the reply's strings; the name and description are unescaped on assignment.
    /// </summary>
    [Serializable]
    public class CelebrityInfo
    {
        private string _creditName;
        private string _description;
        public string BirthName;
        public string BirthPlace;
        public string College;
        public string DateOfBirth;
        public string DateOfDeath;
        public string FirstName;
        public string Gender;
        public string HighSchool;
        public string Id;
        public string[] ImageUrls;
        public bool IsCelebrity;
        public string LastName;
        public string Profession;
        public string Zodiac;

        public string CreditName
        {
            get { return _creditName; }
            set { _creditName = StringUtils.Unescape(value); }
        }

        public string Description
        {
            get { return _description; }
            set { _description = StringUtils.Unescape(value); }
        }

        /// <summary>
        /// Argument order as the JSON handlers read the fields.
        /// </summary>
        public CelebrityInfo(string id, string highSchool, string gender, string firstName, string description,
            string dateOfDeath, string dateOfBirth, string creditName, string college, string birthPlace,
            string birthName, string zodiac, string profession, string lastName, bool isCelebrity, string[] imageUrls)
        {
            Id = id;
            HighSchool = highSchool;
            Gender = gender;
            FirstName = firstName;
            Description = description;
            DateOfDeath = dateOfDeath;
            DateOfBirth = dateOfBirth;
            CreditName = creditName;
            College = college;
            BirthPlace = birthPlace;
            BirthName = birthName;
            Zodiac = zodiac;
            Profession = profession;
            LastName = lastName;
            IsCelebrity = isCelebrity;
            ImageUrls = imageUrls;
        }

        /// <summary>
        /// A null celebrity yields an object with every field at its default, for the caller to
        /// fill in.
        /// </summary>
        public CelebrityInfo(Celebrity celebrity)
        {
            if (celebrity != null)
            {
                Id = celebrity.CreditHandle != null ? celebrity.CreditHandle.Id : null;
                HighSchool = celebrity.HighSchool;
                Gender = celebrity.Gender;
                FirstName = celebrity.FirstName;
                Description = celebrity.Description;
                DateOfDeath = celebrity.DateOfDeath;
                DateOfBirth = celebrity.DateOfBirth;
                CreditName = celebrity.CreditName;
                College = celebrity.College;
                BirthPlace = celebrity.BirthPlace;
                BirthName = celebrity.BirthName;
                Zodiac = celebrity.Zodiac;
                Profession = celebrity.Profession;
                LastName = celebrity.LastName;
                IsCelebrity = celebrity.IsCelebrity;
                // Only absolute web addresses are kept, as the JSON handlers do.
                if (celebrity.Images != null)
                {
                    ImageUrls = celebrity.Images.Where(t => t.ImageUrl != null && t.ImageUrl.StartsWith("http"))
                        .Select(t => t.ImageUrl).ToArray();
                }
            }
        }
    }
}
