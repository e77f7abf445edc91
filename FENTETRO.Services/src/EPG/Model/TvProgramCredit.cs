/*
 * Converts a ProgramCredit into a display credit. It copies the id, provider, unescaped name and
 * type, reads three flags from a bit mask, and keeps the image url only when it starts with
 * "http".
 */
using FENTETRO.NevoCommon.Utils;
using FENTETRO.Services.Rovi;

namespace FENTETRO.Services.EPG.Model
{
    public class TvProgramCredit
    {
        /// <summary>
        /// These are the bits tested in DataAvailabilityFlags, and all other bits are ignored. For
        /// example, flags 12 give HasAwards and HasImages true and HasVideo false.
        /// </summary>
        private const int CreditDataAvailablity_HasAwards = 8;
        private const int CreditDataAvailablity_HasImages = 4;
        private const int CreditDataAvailablity_HasVideo = 32;
        private string _name;
        public string CreditId;
        public string CreditType;
        public bool HasAwards;
        public bool HasImages;
        public bool HasVideo;
        public string ImageURL;
        public int? ProviderId;

        public string Name
        {
            get { return _name; }
            set { _name = StringUtils.Unescape(value); }
        }

        public TvProgramCredit(ProgramCredit credit)
        {
            CreditId = credit.CreditHandle.Id;
            // A missing provider id becomes 2.
            ProviderId = credit.CreditHandle.ProviderId.HasValue ? credit.CreditHandle.ProviderId : 2;
            Name = credit.CreditName;
            CreditType = credit.CreditType;
            HasAwards = (credit.DataAvailabilityFlags & CreditDataAvailablity_HasAwards) != 0;
            HasImages = (credit.DataAvailabilityFlags & CreditDataAvailablity_HasImages) != 0;
            HasVideo = (credit.DataAvailabilityFlags & CreditDataAvailablity_HasVideo) != 0;

            // The prefix test also accepts "https" urls. For any other url, ImageURL stays null.
            if (credit.Image != null && credit.Image.ImageUrl.StartsWith("http"))
            {
                ImageURL = credit.Image.ImageUrl;
            }
        }
    }
}
