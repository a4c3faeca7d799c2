/*
 * Turns a phone number string into one that starts with "+84", and masks the end of a number for
 * display. Both methods are static and keep no state.
 */
using System.Text.RegularExpressions;

public class PhoneNumberFormat
{
    public static string ConvertPhoneNumberToString (string inputNumber) {

        inputNumber = inputNumber.Trim();
        string outputNumber = "";
        // A leading "0" or "84" is replaced once by "+84", and any other input gets "+84" put in
        // front. For example, " 0912345678 " becomes "+84912345678", "84912" becomes "+84912" and
        // "912" becomes "+84912". A null input throws at Trim.
        if (inputNumber.StartsWith("0"))
        {
            Regex rgx = new Regex (Regex.Escape ("0"));
            outputNumber = rgx.Replace (inputNumber, "+84" , 1);
        }
        else if (inputNumber.StartsWith("84"))
        {
            Regex rgx = new Regex (Regex.Escape ("84"));
            outputNumber = rgx.Replace (inputNumber, "+84" , 1);
        }
        else
        {
            outputNumber = $"+84{inputNumber}";
        }


        return outputNumber;
	}

	public static string Hide3CharactersLast (string inputNumber) {
		string strOutputNumber = inputNumber;

		// Replaces the last three characters, so "0912345678" gives "0912345xxx". Strings of three
		// or fewer characters come back unchanged.
		if(inputNumber.Length > 3) {
			strOutputNumber = inputNumber.Substring (0, inputNumber.Length - 3) + "xxx";
		}

		return strOutputNumber;
	}
}
