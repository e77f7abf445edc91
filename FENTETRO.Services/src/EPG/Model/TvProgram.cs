/*
 * Describes one program's listing data. It is built either from explicit values or from a
 * ListingsAiring or GridAiring record, with the program category passed in separately. Title,
 * EpisodeTitle and Description pass through StringUtils.Unescape on every set, so each constructor
 * path stores unescaped text.
 */
using System;

using FENTETRO.NevoCommon.Utils;

using FENTETRO.Services.EPG.Model;

using FENTETRO.Services.Rovi;

using ColorType = FENTETRO.Services.EPG.Model.ColorType;

namespace FENTETRO.Services.EPG.Model
{
    [Serializable]
    public class TvProgram
    {
        /// <summary>
        /// These backing fields start empty, so text that is never set reads as an empty string.
        /// For example, the explicit-values constructor never sets Title or EpisodeTitle.
        /// </summary>
        private string _description = string.Empty;
        private string _episodeTitle = string.Empty;
        private string _title = string.Empty;
        public string Category;
        public bool CC;
        public ColorType Color;
        public bool HD;
        public bool LetterBox;

        public ProgramCategory ProgramCategory;

        public string ProgramId;
        public bool SAP;
        public bool Stereo;
        public string Subcategory;
        public string TVRating;
        /// <summary>
        /// ImageURL stays empty unless a ListingsAiring carries a ProgramImage.
        /// </summary>
        public string ImageURL = string.Empty;

        public TvProgram()
        {
        }

        public TvProgram(string programId, string category, string subcategory, ProgramCategory programCategory, 
            bool cc, ColorType color, string description, bool hd, bool letterBox, bool sap, bool stereo, 
            string tvRating)
        {
            Category = category;
            CC = cc;
            Color = color;
            Description = description;
            HD = hd;
            LetterBox = letterBox;
            ProgramCategory = programCategory;
            ProgramId = programId;
            SAP = sap;
            Stereo = stereo;
            Subcategory = subcategory;
            TVRating = tvRating;
        }

        /// <summary>
        /// A null airing gives a program with only the category set and all other fields at their
        /// defaults.
        /// </summary>
        public TvProgram(ListingsAiring airing, ProgramCategory category)
        {
            ProgramCategory = category;
            if (airing != null)
            {
                Title = airing.Title;
                EpisodeTitle = airing.EpisodeTitle;
                Category = airing.Category;
                Subcategory = airing.Subcategory;
                ProgramId = airing.ProgramId;
                // The color is cast numerically to ColorType, so both enums must use the same
                // values.
                Color = (ColorType) airing.Color;
                CC = airing.CC;
                LetterBox = airing.LetterBox;
                Stereo = airing.Stereo;
                HD = airing.HD;
                SAP = airing.SAP;
                TVRating = airing.TVRating;
                Description = airing.Copy;
                if(airing.ProgramImage != null)
                    ImageURL = airing.ProgramImage.ImageUrl;
            }
        }

        /// <summary>
        /// The GridAiring path sets neither Description nor ImageURL, so both stay empty.
        /// </summary>
        public TvProgram(GridAiring airing, ProgramCategory category)
        {
            ProgramCategory = category;
            if (airing != null)
            {
                Title = airing.Title;
                EpisodeTitle = airing.EpisodeTitle;
                Category = airing.Category;
                Subcategory = airing.Subcategory;
                ProgramId = airing.ProgramId;
                Color = (ColorType) airing.Color;
                CC = airing.CC;
                LetterBox = airing.LetterBox;
                Stereo = airing.Stereo;
                HD = airing.HD;
                SAP = airing.SAP;
                TVRating = airing.TVRating;

            }
        }
        public string Description
        {
            get { return _description; }
            // The setter stores the unescaped value, not the value as passed in.
            set { _description = StringUtils.Unescape(value); }
        }

        public string EpisodeTitle
        {
            get { return _episodeTitle; }
            set { _episodeTitle = StringUtils.Unescape(value); }
        }

        public string Title
        {
            get { return _title; }
            set { _title = StringUtils.Unescape(value); }
        }
    }
}
