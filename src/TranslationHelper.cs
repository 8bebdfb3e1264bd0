/// <summary>
/// String forms of the I2 term lookups in I2LocalizationExtension, e.g.
/// "txtLevel".GetTranslatedTerm(), and ordinal numbers for texts like "the {0} region".
/// </summary>
public static class TranslationHelper
{
    #region Term extensions

    /// <summary>
    /// Translation of the term in the given case, or null when the term has no translation.
    /// </summary>
    public static string GetTranslatedTerm(this string term, I2LocalizationExtension.TextCase textCase = I2LocalizationExtension.TextCase.AsIs)
    {
        return I2LocalizationExtension.GetTranslatedTerm(term, textCase);
    }

    /// <summary>
    /// Translation of the term looked up in whichever category holds it.
    /// </summary>
    public static LocalizationResult GetTranslatedTermCategoryIndependent(this string term, I2LocalizationExtension.TextCase textCase = I2LocalizationExtension.TextCase.AsIs)
    {
        return I2LocalizationExtension.GetTranslatedTermCategoryIndependent(term, textCase);
    }

    /// <summary>
    /// Category that holds the term, or null when the term is found as given or not at all.
    /// </summary>
    public static string GetCategoryOfTerm(this string term)
    {
        return I2LocalizationExtension.GetCategoryOfTerm(term);
    }

    #endregion

    #region Ordinals

    /// <summary>
    /// The translated term "txtOrdinal" + number (e.g. "txtOrdinal1") when the terms hold it,
    /// otherwise the English ordinal: 1 gives "1st", 2 "2nd", 3 "3rd", 11 "11th", 22 "22nd".
    /// </summary>
    public static string TranslationOfOrdinalNumber(int number)
    {
        string translated = ("txtOrdinal" + number).GetTranslatedTerm();
        if (!string.IsNullOrEmpty(translated))
        {
            return translated;
        }

        string suffix = "th";
        // 11, 12 and 13 (also 111, 112, ...) take "th" despite their last digit.
        int lastTwoDigits = System.Math.Abs(number) % 100;
        if (lastTwoDigits < 11 || lastTwoDigits > 13)
        {
            switch (lastTwoDigits % 10)
            {
                case 1:
                    suffix = "st";
                    break;
                case 2:
                    suffix = "nd";
                    break;
                case 3:
                    suffix = "rd";
                    break;
            }
        }

        return number + suffix;
    }

    #endregion
}
