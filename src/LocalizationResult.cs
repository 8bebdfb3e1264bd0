/*
 * Holds a term, its translation, and the category it was found under, as given to the constructor.
 */
using UnityEngine;

// Used by I2Loc
public class LocalizationResult {
	public string Term, TranslatedTerm, Category;

	public LocalizationResult(string term, string translatedTerm, string category) {
		Term = term;
		TranslatedTerm = translatedTerm;
		Category = category;
	}
}
