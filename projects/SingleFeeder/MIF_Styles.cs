using System;
using System.Data.Common;

namespace SingleFeeder
{
    /// <summary>
    /// The values are explicit hexadecimal constants, so the members can be reordered but their
    /// values must not change. The trailing comments name each language's text encoding.
    /// </summary>
    public enum MIFLanguageConstant
    {
        USEnglish = 0x409,                  // ISO 8859-1
        UKEnglish = 0x809,                  // ISO 8859-1
        NewGerman = 0x407,                  // ISO 8859-1
        NewSwissGerman = 0x807,             // ISO 8859-1
        French = 0x40c,                     // ISO 8859-1
        CanadianFrench = 0xc0c,             // ISO 8859-1
        Spanish = 0xc0a,                    // ISO 8859-1
        Catalan = 0x403,                    // ISO 8859-1
        Italian = 0x410,                    // ISO 8859-1
        Portuguese = 0x816,                 // ISO 8859-1
        Brazilian = 0x416,                  // ISO 8859-1
        Danish = 0x406,                     // ISO 8859-1
        NewDutch = 0x413,                   // ISO 8859-1
        Norwegian = 0x414,                  // ISO 8859-1
        Nynorsk = 0x814,                    // ISO 8859-1
        Finnish = 0x40b,                    // ISO 8859-1
        Swedish = 0x41d,                    // ISO 8859-1
        Japanese = 0x411,                   // Shift JIS
        TraditionalChinese = 0x404,         // Big Five
        SimplifiedChinese = 0x804,          // GB2312
        Korean = 0x412,                     // KSC 5601-1987
        Czech = 0x405,                      // CP-1250, Windows Latin 2 1250
        Estonian = 0x425,                   // CP-1257, Baltic 1257
        Croatian = 0x41a,                   // CP-1250, Windows Latin 2 1250
        Latvian = 0x426,                    // CP-1257, Baltic 1257
        Lithuanian = 0x427,                 // CP-1257, Baltic 1257
        Hungarian = 0x40e,                  // CP-1250, Windows Latin 2 1250
        Polish = 0x415,                     // CP-1250, Windows Latin 2 1250
        Romanian = 0x418,                   // CP-1250, Windows Latin 2 1250
        Slovak = 0x41b,                     // CP-1250, Windows Latin 2 1250
        Slovenian = 0x424,                  // CP-1250, Windows Latin 2 1250
        Turkish = 0x41f,                    // CP-1254, Windows Turkish
        Greek = 0x408,                      // CP-1253, Windows Greek
        Bulgarian = 0x402,                  // CP-1251, Windows Cyrillic 1251
        Russian = 0x419,                    // CP-1251, Windows Russian 1251
    }

    /// <summary>
    /// With [Flags], warnings combine; for example ImagesNotFound | ExampleError is 5 and None is
    /// 0.
    /// </summary>
    [Flags]
    public enum MIFWarning
    {
        None = 0,

        ImagesNotFound = 1,

        OtherImageError = 2,

        ExampleError = 4,
    }
}
