using UnityEngine;
//
//whilst we do have a category Util
//this util purely focuses on strings and it's methods to change the output of strings
//we could have used the category Util, but for a better sense of a structure we have decided to create this Util
//

public static class StringUtil {


	public static string Number2String(int number, bool isCaps = true)
	{
		// Maps 1 to "A" (or "a"), 2 to "B"; values above 26 give non-letter characters.
		return ((char)((isCaps ? 65 : 97) + (number - 1))).ToString();
	}
		
		
}
