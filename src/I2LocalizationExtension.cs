using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using I2.Loc;
using System.Threading;

public class I2LocalizationExtension : MonoBehaviour
{

    public enum I2Categories { QUOTESGENERAL, QUOTESPECIFIC, QUOTELEVELSPECIFIC }

    public enum TextCase { AsIs, Lowercase, Uppercase, TitleCase }


    /// <summary>
    /// Returns the translation of a random term from the category named after the enum value; a
    /// null term list keeps the error text.
    /// </summary>
    public static string GetRandomLocalizedTermFromI2Category(I2Categories category)
    {
        string result = "ERROR: UNKNOWN TERM";
        
        List<string> terms = LocalizationManager.GetTermsList(category.ToString());
        if (terms != null)
        {           
            result = LocalizationManager.GetTermTranslation(terms[Random.Range(0, terms.Count)]);
        }

        return result;
    }
       

    /// <summary>
    /// Same pick as above, but returns the term key itself rather than its translation.
    /// </summary>
    public static string GetRandomTermFromI2Category(I2Categories category)
    {
        string result = "ERROR: UNKNOWN TERM";

        List<string> terms = LocalizationManager.GetTermsList(category.ToString());
        if (terms != null)
        {
            result = terms[Random.Range(0, terms.Count)];
        }

        return result;
    }
          
	
    /// <summary>
    /// Shuffles by sorting on a fresh random key for each term.
    /// </summary>
    public static List<string> GetRandomSortedCategory(I2Categories category)
    {
        return LocalizationManager.GetTermsList(category.ToString()).OrderBy(i => Random.value).ToList();
    }


    /// <summary>
    /// Get the specific I2 terms for the category with the option to make it lowercase, uppercase, or title case
    /// </summary>
 	public static string GetTranslatedTerm(string term, TextCase textCase = TextCase.AsIs) {
		string result = LocalizationManager.GetTermTranslation(term);

		// A missing or empty translation comes back as null, not as an error text.
		if (string.IsNullOrEmpty (result)) {
			return null;
		}

		switch (textCase) {
		case TextCase.Lowercase:
			result = result.ToLower ();
			break;

		case TextCase.Uppercase:
			result = result.ToUpper ();
			break;
		case TextCase.TitleCase:
			// Lowercasing first lets ToTitleCase recapitalise words it would leave alone when
			// fully uppercase, e.g. "HELLO WORLD" becomes "Hello World".
			result = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(result.ToLower());
			break;
		default:
			break;
		}
		return result;
	}


	/// <summary>
	/// Get a localized term regardless of its category. The return object is containing the specific localization in the specified language,
	/// the English term, and the category the term belongs to. (This is helpful if you are searching for terms in a category that has, for
	/// example, both game UI and game story terms.)
	/// </summary>
	public static LocalizationResult GetTranslatedTermCategoryIndependent(string term, TextCase textCase = TextCase.AsIs) 
	{
		string category = GetCategoryOfTerm (term);
		// With no matching category the term is used as given; otherwise it becomes
		// "category/term".
		string termWithCategory = category == null ? term : string.Format ("{0}/{1}", category, term);
		// A term that already holds a slash reports an empty category.
		return new LocalizationResult(term, GetTranslatedTerm (termWithCategory, textCase), term.Contains("/") ? "" : category);
	}


	/// <summary>
	/// Gets LOCALIZATION CATEGORY of locolization KEY. NOTE: This might poorly preform, so DO NOT use it in a update loop.
	/// </summary>
	public static string GetCategoryOfTerm(string term) {
		string category = null;
		// A direct hit means the term is already complete, so the category stays null.
		if (string.IsNullOrEmpty (GetTranslatedTerm (term))) { // no full match exists, search for it in other categories
			// Costs one translation lookup per category until the first match wins.
			foreach(string t in LocalizationManager.GetCategories()) {
				if (!string.IsNullOrEmpty (GetTranslatedTerm (t + "/" + term))) {
					category = t;
					break;
				}
			}
		}
		return category;
	}

    static List<string> randomQuotes;

    /// <summary>
    /// Deals quotes without repeats until the shuffled list runs out, then reshuffles the whole
    /// category.
    /// </summary>
    public static LocalizationResult GetNextRandomLocalizedQuoteGeneral()
    {
        if(randomQuotes == null || randomQuotes.Count == 0)
        {
            randomQuotes = GetRandomSortedCategory(I2Categories.QUOTESGENERAL);               
        }

        string termToBeReturned = GetTranslatedTerm(randomQuotes[0]);

        LocalizationResult localizationResult = new LocalizationResult(randomQuotes[0], termToBeReturned, I2Categories.QUOTESGENERAL.ToString());

        // Removed only after the result is built, since the result needs this key.
        randomQuotes.RemoveAt(0);

        return localizationResult;
    }

    /// <summary>
    /// Keeps the given quote out of the current shuffle; a later reshuffle brings it back.
    /// </summary>
    public static void RemoveQuoteFromRandomList(string quote)
    {
        if (randomQuotes != null && randomQuotes.Contains(quote))
        {
            randomQuotes.Remove(quote);
        }
    }


}
