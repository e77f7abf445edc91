using System.CodeDom.Compiler;
using System.Xml.Serialization;


namespace FENTETRO.Services.Rovi
{
    /// <remarks/>
    [System.Serializable]
    [GeneratedCode("System.Xml", "4.6.1055.0")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.rovicorp.com/v9/listings")]
    public enum CelebrityMetaData {
        
        /// <remarks/>
        All,
        
        /// <remarks/>
        None,
        
        /// <remarks/>
        Biography,
        
        /// <remarks/>
        AKAs,
        
        /// <remarks/>
        Relations,
        
        /// <remarks/>
        Credits,
        
        /// <remarks/>
        Factsheets,
        
        /// <remarks/>
        Awards,
        
        /// <remarks/>
        Images,
    }
}
