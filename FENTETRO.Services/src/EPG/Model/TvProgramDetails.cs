/*
 * Holds detailed data for one program, copied field by field from a Program record. Master title,
 * episode title and copy text are unescaped through StringUtils when set. Program images become an
 * array of urls, and each credit becomes a TvProgramCredit in the same order as the source. A null
 * Program leaves every field at its default.
 */
using System;
using System.Linq;

using FENTETRO.NevoCommon.Utils;

using FENTETRO.Services.Rovi;

namespace FENTETRO.Services.EPG.Model
{
    [Serializable]
    public class TvProgramDetails
    {
        private string _copyText;
        private string _episodeTitle;
        private string _masterTitle;
        public string Category;
        public bool Cc;
        public string Color;
        public string CopyTextLanguage;
        public TvProgramCredit[] Credits;
        public string EpisodeNumber;
        public string Id;
        public string[] ImageUrls;
        public string[] Keywords;
        public bool Letterbox;
        public string MovieRating;
        public int PartNumber;
        public int PartTotal;
        public string ProgramLanguage;
        public string ProgramType;
        /// <summary>
        /// ProviderId is copied as is, so it can be null here, unlike the default that
        /// TvProgramCredit applies.
        /// </summary>
        public int? ProviderId;
        public int ReleaseYear;
        public int Runtime;
        public string Season;
        /// <summary>
        /// This field is filled from the program's SecondaryTitle.
        /// </summary>
        public string SecondaryTitleField;
        public string SeriesId;
        public int StarRating;
        public string Subcategory;
        public bool Subtitled;
        public string SubtitleLanguage;
        public string TvRating;

        public string CopyText
        {
            get { return _copyText; }
            set { _copyText = StringUtils.Unescape(value); }
        }

        public string EpisodeTitle
        {
            get { return _episodeTitle; }
            set { _episodeTitle = StringUtils.Unescape(value); }
        }

        public string MasterTitle
        {
            get { return _masterTitle; }
            set { _masterTitle = StringUtils.Unescape(value); }
        }

        public TvProgramDetails()
        {
        }

        public TvProgramDetails(Program program)
        {
            // A null program leaves every field at its default.
            if(program != null)
            {
                Id = program.ProgramHandle.Id;
                ProviderId = program.ProgramHandle.ProviderId;
                SeriesId = program.SeriesId;
                MasterTitle = program.MasterTitle;
                EpisodeTitle = program.EpisodeTitle;
                CopyText = program.CopyText;
                Runtime = program.Runtime;
                ProgramType = program.ProgramType;
                Category = program.Category;
                Subcategory = program.Subcategory;
                ReleaseYear = program.ReleaseYear;
                Season = program.Season;
                EpisodeNumber = program.EpisodeNumber;
                PartNumber = program.PartNumber;
                PartTotal = program.PartTotal;
                StarRating = program.StarRating;
                TvRating = program.TVRating;
                MovieRating = program.MovieRating;
                Subtitled = program.Subtitled;
                Letterbox = program.Letterbox;
                Cc = program.CC;
                Color = program.Color;
                Keywords = program.Keywords;
                ProgramLanguage = program.ProgramLanguage;
                CopyTextLanguage = program.CopyTextLanguage;
                SubtitleLanguage = program.SubtitleLanguage;
                SecondaryTitleField = program.SecondaryTitle;

                if(program.ProgramImages != null)
                {
                    // Select keeps the order and count of the images, so image i maps to url i.
                    ImageUrls = program.ProgramImages.Select(t => t.ImageUrl).ToArray();
                }

                // When the source has no credits, Credits stays null rather than an empty array,
                // so callers must check for null.
                if(program.Credits != null && program.Credits.Length > 0)
                {
                    var i = 0;
                    Credits = new TvProgramCredit[program.Credits.Length];
                    foreach (var credit in program.Credits)
                    {
                        // The index i advances with the foreach, so each credit lands at its
                        // source position.
                        Credits[i++] = new TvProgramCredit(credit);
                    }
                }
            }
        }
    }
}
