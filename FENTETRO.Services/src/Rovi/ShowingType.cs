using System.CodeDom.Compiler;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace FENTETRO.Services.Rovi
{
    //Describes the showing type.
    [System.Serializable]
    [GeneratedCode("System.Xml", "4.6.1055.0")]
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://api.rovicorp.com/v9/listings")]
    public enum ShowingType
    {
        Unknown,

        Premiere,

        [System.Xml.Serialization.XmlEnumAttribute("Series Premiere")]
        [EnumMember(Value=@"Series Premiere")]
        SeriesPremiere,

        [System.Xml.Serialization.XmlEnumAttribute("Season Premiere")]
        [EnumMember(Value=@"Season Premiere")]
        SeasonPremiere,

        Finale,

        [System.Xml.Serialization.XmlEnumAttribute("Series Finale")]
        [EnumMember(Value=@"Series Finale")]
        SeriesFinale,

        [System.Xml.Serialization.XmlEnumAttribute("Season Finale")]
        [EnumMember(Value=@"Season Finale")]
        SeasonFinale,

        [System.Xml.Serialization.XmlEnumAttribute("Paid For")]
        [EnumMember(Value=@"Paid For")]
        PaidFor,
    }
}
