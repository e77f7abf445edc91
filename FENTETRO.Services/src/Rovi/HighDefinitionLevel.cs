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
    public enum HighDefinitionLevel {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("HD Level Unknown")]
        [EnumMember(Value=@"HD Level Unknown")]
        HDLevelUnknown,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("480p")]
        [EnumMember(Value=@"480p")]
        Item480p,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("720p")]
        [EnumMember(Value=@"720p")]
        Item720p,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1080i")]
        [EnumMember(Value=@"1080i")]
        Item1080i,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1080p")]
        [EnumMember(Value=@"1080p")]
        Item1080p,
    }
}
