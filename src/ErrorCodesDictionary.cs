/*
 * Translates a two-character error code into its message text from the application resources. Any
 * code not in the table gets a fixed English fallback.
 */
using System.Collections.Generic;
using System.Windows;
using DS60MUApp;
using DS60MUApp.Properties;

namespace DS60MUApp
{
	public static class ErrorCodesDictionary
	{
		/// <summary>
		/// The dictionary is built once, on first use of the class, so each resource string is read
		/// at that moment and later lookups return those captured values. Keys use the default
		/// case-sensitive comparer, so "1A" matches and "1a" does not. The table has gaps (no "22",
		/// "28" or "29"), and such codes go to the fallback.
		/// </summary>
		private static Dictionary<string, string> errorCodes { get; } = new Dictionary<string, string>
		{
			{ "10", Resources.CommRessNG_No10 },
			{ "11", Resources.CommRessNG_No11 },
			{ "12", Resources.CommRessNG_No12 },
			{ "13", Resources.CommRessNG_No13 },
			{ "14", Resources.CommRessNG_No14 },
			{ "15", Resources.CommRessNG_No15 },
			{ "16", Resources.CommRessNG_No16 },
			{ "17", Resources.CommRessNG_No17 },
			{ "18", Resources.CommRessNG_No18 },
			{ "19", Resources.CommRessNG_No19 },
			{ "1A", Resources.CommRessNG_No1A },
			{ "1B", Resources.CommRessNG_No1B },
			{ "1C", Resources.CommRessNG_No1C },
			{ "1D", Resources.CommRessNG_No1D },
			{ "1E", Resources.CommRessNG_No1E },
			{ "1F", Resources.CommRessNG_No1F },
			{ "20", Resources.CommRessNG_No20 },
			{ "21", Resources.CommRessNG_No21 },
			{ "23", Resources.CommRessNG_No23 },
			{ "24", Resources.CommRessNG_No24 },
			{ "25", Resources.CommRessNG_No25 },
			{ "26", Resources.CommRessNG_No26 },
			{ "27", Resources.CommRessNG_No27 },
			{ "2A", Resources.CommRessNG_No2A },
			{ "2B", Resources.CommRessNG_No2B },
			{ "30", Resources.CommRessNG_No30 },
			{ "31", Resources.CommRessNG_No31 },
			{ "34", Resources.CommRessNG_No34 },
			{ "35", Resources.CommRessNG_No35 },
			{ "36", Resources.CommRessNG_No36 },
			{ "37", Resources.CommRessNG_No37 },
			{ "3A", Resources.CommRessNG_No3A },
			{ "3B", Resources.CommRessNG_No3B },
			{ "40", Resources.CommRessNG_No40 },
			{ "41", Resources.CommRessNG_No41 },
			{ "42", Resources.CommRessNG_No42 },
			{ "43", Resources.CommRessNG_No43 },
			{ "44", Resources.CommRessNG_No44 },
			{ "45", Resources.CommRessNG_No45 },
			{ "46", Resources.CommRessNG_No46 },
			{ "47", Resources.CommRessNG_No47 },
			{ "48", Resources.CommRessNG_No48 },
			{ "49", Resources.CommRessNG_No49 },
			{ "4A", Resources.CommRessNG_No4A },
			{ "4B", Resources.CommRessNG_No4B },
			{ "4C", Resources.CommRessNG_No4C },
			{ "4D", Resources.CommRessNG_No4D },
			{ "4E", Resources.CommRessNG_No4E },
			{ "4F", Resources.CommRessNG_No4F },
			{ "50", Resources.CommRessNG_No50 },
			{ "55", Resources.CommRessNG_No55 },
			{ "56", Resources.CommRessNG_No56 },
			{ "58", Resources.CommRessNG_No58 },
			{ "5D", Resources.CommRessNG_No5D },
			{ "5E", Resources.CommRessNG_No5E },
			{ "60", Resources.CommRessNG_No60 },
			{ "61", Resources.CommRessNG_No61 },
			{ "62", Resources.CommRessNG_No62 },
			{ "63", Resources.CommRessNG_No63 },
			{ "64", Resources.CommRessNG_No64 },
			{ "65", Resources.CommRessNG_No65 },
			{ "66", Resources.CommRessNG_No66 },
			{ "67", Resources.CommRessNG_No67 },
			{ "68", Resources.CommRessNG_No68 },
			{ "69", Resources.CommRessNG_No69 },
			{ "70", Resources.CommRessNG_No70 },
			{ "72", Resources.CommRessNG_No72 },
			{ "73", Resources.CommRessNG_No73 },
			{ "74", Resources.CommRessNG_No74 },
		};

		/// <summary>
		/// Returns the mapped text, or "Unknown Error" for an absent key such as "22" or "1a". A
		/// null code is not caught here, and TryGetValue throws ArgumentNullException for it.
		/// </summary>
		public static string GetErrorMessages(string errorCode)
		{
			if (errorCodes.TryGetValue(errorCode, out string message))
			{
				return message;
			}

			return "Unknown Error";
		}
	}
}
