using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace FENTETRO.Services.Rovi
{
    [System.Serializable]
    [GeneratedCode("System.Xml", "4.6.1055.0")]
    /// <remarks/>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.rovicorp.com/v9/listings")]
    public enum ImageZoomLevel {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        [EnumMember(Value=@"1")]
        Item1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        [EnumMember(Value=@"2")]
        Item2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("3")]
        [EnumMember(Value=@"3")]
        Item3,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("4")]
        [EnumMember(Value=@"4")]
        Item4,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("5")]
        [EnumMember(Value=@"5")]
        Item5,
    }
}
