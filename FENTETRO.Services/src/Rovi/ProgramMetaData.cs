using System.CodeDom.Compiler;
using System.Xml.Serialization;


namespace FENTETRO.Services.Rovi
{
    /// <remarks/>
    [System.Serializable]
    [GeneratedCode("System.Xml", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.rovicorp.com/v9/listings")]
    public enum ProgramMetaData {
        
        /// <remarks/>
        All,
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        Program,
        
        /// <remarks/>
        Credit,
        
        /// <remarks/>
        Keyword,
        
        /// <remarks/>
        Image,
        
        /// <remarks/>
        Award,
        
        /// <remarks/>
        SeasonWithEpisodes,
        
        /// <remarks/>
        SeasonWithoutEpisodes,
        
        /// <remarks/>
        Video,
        
        /// <remarks/>
        UnsequencedEpisodes,
        
        /// <remarks/>
        ProgramVariants,
        
        /// <remarks/>
        SeasonWithEpisodeVariants,
    }
}
