using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace FENTETRO.Services.Rovi
{
    /// <summary>
    /// Attributes a listing reports for a channel. The values are bits: TvChannel ORs them into
    /// one byte, where 1 marks HD, 2 pay-per-view and 4 music.
    /// </summary>
    [System.Serializable]
    [GeneratedCode("System.Xml", "4.6.1055.0")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.rovicorp.com/v9/listings")]
    public enum SourceAttributeType {
        
        /// <remarks/>
        HD = 1,
        
        /// <remarks/>
        PPV = 2,
        
        /// <remarks/>
        Music = 4,
    }
}
