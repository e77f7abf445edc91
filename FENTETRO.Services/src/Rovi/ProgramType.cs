using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace FENTETRO.Services.Rovi
{
    /// <remarks/>
    [System.Serializable]
    [GeneratedCode("System.Xml", "4.6.1055.0")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.rovicorp.com/v9/listings")]
    public enum ProgramType {
        
        /// <remarks/>
        Unknown,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("TV Show Series")]
        [EnumMember(Value=@"TV Show Series")]
        TVShowSeries,
        
        /// <remarks/>
        Episode,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("One Time Only")]
        [EnumMember(Value=@"One Time Only")]
        OneTimeOnly,
        
        /// <remarks/>
        Movie,
    }
}
