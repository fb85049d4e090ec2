/*
 * Maps the device's system language, as Unity reports it, to an upper-case two-letter code, with
 * English as the fallback.
 */
using UnityEngine;
public class LanguageHelper {
    /// <summary>
    /// Reads Application.systemLanguage once and switches on it; every branch yields two upper-case
    /// letters, e.g. SystemLanguage.German gives "DE".
    /// </summary>
    public static string Get2LetterISOCodeFromSystemLanguage()
    {
        // Any SystemLanguage value without a case below keeps this default, so unlisted languages
        // are reported as English.
        string language = "EN";
        switch (Application.systemLanguage) {
            case SystemLanguage.Afrikaans:   language = "AF"; break;
            case SystemLanguage.Arabic:      language = "AR"; break;
            case SystemLanguage.Basque:      language = "EU"; break;
            case SystemLanguage.Belarusian:  language = "BY"; break;
            case SystemLanguage.Bulgarian:   language = "BG"; break;
            case SystemLanguage.Catalan   :  language = "CA"; break;
            case SystemLanguage.Chinese:     language = "ZH"; break;
            case SystemLanguage.Czech:       language = "CS"; break;
            case SystemLanguage.Danish:      language = "DA"; break;
            case SystemLanguage.Dutch:       language = "NL"; break;
            case SystemLanguage.English:     language = "EN"; break;
            case SystemLanguage.Estonian:    language = "ET"; break;
            case SystemLanguage.Faroese:     language = "FO"; break;
            case SystemLanguage.Finnish:     language = "FI"; break;
            case SystemLanguage.French:      language = "FR"; break;
            case SystemLanguage.German:      language = "DE"; break;
            case SystemLanguage.Greek:       language = "EL"; break;
            // Hebrew returns "IW" and Indonesian returns "IN" exactly as written here, so code
            // that matches these results against another code table has to use the same letters.
            case SystemLanguage.Hebrew:      language = "IW"; break;
            case SystemLanguage.Hungarian:   language = "HU"; break;
            case SystemLanguage.Icelandic:   language = "IS"; break;
            case SystemLanguage.Indonesian:  language = "IN"; break;
            case SystemLanguage.Italian:     language = "IT"; break;
            case SystemLanguage.Japanese:    language = "JA"; break;
            case SystemLanguage.Korean:      language = "KO"; break;
		    case SystemLanguage.Latvian:     language = "LV"; break;
            case SystemLanguage.Lithuanian:  language = "LT"; break;
            case SystemLanguage.Norwegian:   language = "NO"; break;
            case SystemLanguage.Polish :     language = "PL"; break;
		    case SystemLanguage.Portuguese:  language = "PT"; break;
            case SystemLanguage.Romanian:    language = "RO"; break;
            case SystemLanguage.Russian :    language = "RU"; break;
            case SystemLanguage.SerboCroatian:  language = "SH"; break;
            case SystemLanguage.Slovak:      language = "SK"; break;
            case SystemLanguage.Slovenian:   language = "SL"; break;
            case SystemLanguage.Spanish:     language = "ES"; break;
            case SystemLanguage.Swedish :    language = "SV"; break;
		    case SystemLanguage.Thai  :      language = "TH"; break;
            case SystemLanguage.Turkish:     language = "TR"; break;
            case SystemLanguage.Ukrainian:   language = "UK"; break;
            // Unknown is listed explicitly but yields the same "EN" as the default, so an
            // undetected language and an unmapped one both look like English to callers.
            case SystemLanguage.Unknown:     language = "EN"; break;
            case SystemLanguage.Vietnamese:  language = "VI"; break;
        }
        // No user setting or culture is consulted; only the OS language reported by Unity decides
        // the result.
        return language;
    }
}
