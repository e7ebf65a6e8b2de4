/*
 * Converts between Unity's SystemLanguage, a 1-based language index and a short locale code for
 * thirteen languages, with English as the fallback in all three maps.
 */
using UnityEngine;

public static class LocaleManager
{
    /// <summary>
    /// Matches the highest index: indices run from 1 to 13, with English at 2.
    /// </summary>
    public static readonly int LocaleCount     = 13;

    /// <summary>
    /// Every language without a case, such as English itself or Thai, falls to 2, so
    /// IntIndexToSystemLanguage(SystemLanguageToIntIndex(Thai)) yields English.
    /// </summary>
    public static int SystemLanguageToIntIndex( SystemLanguage lang )
    {
        switch ( lang )
        {
			
            case SystemLanguage.Korean: return 1;
            
			case SystemLanguage.Portuguese: return 3;
            
			case SystemLanguage.Spanish: return 4;
            
			case SystemLanguage.German: return 5;
            
			case SystemLanguage.Russian: return 6;
            
			case SystemLanguage.Arabic: return 7;
            
			case SystemLanguage.French: return 8;
            
			case SystemLanguage.Indonesian: return 9;
            
			case SystemLanguage.Italian: return 10;
            
			case SystemLanguage.ChineseSimplified: return 11;
            
			case SystemLanguage.ChineseTraditional: return 12;

			case SystemLanguage.Japanese: return 13;

            default: return 2;
        }
    }

    /// <summary>
    /// Inverse of the map above; 2 and any index outside 1 to 13, including 0 or 14, give English.
    /// </summary>
    public static SystemLanguage IntIndexToSystemLanguage( int index )
    {
        switch ( index )
        {
			
            case 1: return SystemLanguage.Korean;
            
			case 3: return SystemLanguage.Portuguese;
            
			case 4: return SystemLanguage.Spanish;
            
			case 5: return SystemLanguage.German;
            
			case 6: return SystemLanguage.Russian;
            
			case 7: return SystemLanguage.Arabic;
            
			case 8: return SystemLanguage.French;
            
			case 9: return SystemLanguage.Indonesian;
            
			case 10: return SystemLanguage.Italian;
            
			case 11: return SystemLanguage.ChineseSimplified;
            
			case 12: return SystemLanguage.ChineseTraditional;

			case 13: return SystemLanguage.Japanese;

            default: return SystemLanguage.English;
        }
    }

    /// <summary>
    /// Chinese uses zh-CHS and zh-CHT rather than two-letter codes; anything unlisted returns en.
    /// </summary>
    public static string SystemLanguageToLocaleString( SystemLanguage lang )
    {
        switch ( lang )
        {
			
            case SystemLanguage.Korean: return "ko";
            
			case SystemLanguage.Portuguese: return "pt";
            
			case SystemLanguage.Spanish: return "es";
            
			case SystemLanguage.German: return "de";
            
			case SystemLanguage.Russian: return "ru";
            
			case SystemLanguage.Arabic: return "ar";
            
			case SystemLanguage.French: return "fr";
            
			case SystemLanguage.Indonesian: return "id";
            
			case SystemLanguage.Italian: return "it";
            
			case SystemLanguage.ChineseSimplified: return "zh-CHS";
            
			case SystemLanguage.ChineseTraditional: return "zh-CHT";

			case SystemLanguage.Japanese: return "ja";

            default: return "en";
        }
    }
}
