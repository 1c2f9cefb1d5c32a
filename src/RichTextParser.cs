using System.Collections.Generic;

public static class RichTextParser
{
	public class tagDescription
	{
		public enum tagType
		{
			OpenTag,
			CloseTag,
			StandaloneTag
		}

		public tagType type;
		public tagDescription openTag;

		public string tagName = string.Empty;
		public Dictionary<string, string> parameters = new Dictionary<string, string>();
	}

	/// <summary>
	/// Splits str into plain text and bracketed parts in order; delBracket drops the brackets, e.g.
	/// "a&lt;b&gt;c" gives "a","b","c" with true and "a","&lt;b&gt;","c" with false.
	/// </summary>
	public static List<string> separateString(string str, string openBracket = "<", string closeBracket = ">", bool delBracket = true)
	{
		List<string> separatedStrs = new List<string>();		// разделенные отрывки строки
		
		int ind = 0;							// помощник в поиске символов
		int pastInd = 0;						// индекс предыдущего найденного спец символа
		bool foundChar = true;					// флаг о том, что все символы найдены
		
		while (foundChar)
		{
			ind = str.IndexOf(openBracket, pastInd);
			
			if (ind == -1)
			{
				if (pastInd < str.Length)
				{
					string tempStr = str.Substring(pastInd);
					separatedStrs.Add(tempStr);
				}
				
				foundChar = false;
			}
			else
			{
				if (ind - pastInd > 0) // если между парсенными и неразделенными строками будет пробел, то его надо добавить в массив
				{
					string tempStr = str.Substring(pastInd, ind - pastInd);
					separatedStrs.Add(tempStr);
				}
				

				if (delBracket)
					ind += openBracket.Length;
					
					
				pastInd = str.IndexOf(closeBracket, ind);
				
				// A missing close bracket takes the rest of the string as the last part.
				if (pastInd == -1)
				{
					string tempStr = str.Substring(ind);
					separatedStrs.Add(tempStr);
					foundChar = false;
				}
				else
				{
					if (!delBracket)
						pastInd += closeBracket.Length;
					
					
					// Empty brackets such as "<>" with delBracket add nothing.
					if (pastInd - ind > 0)
					{
						string tempStr = str.Substring(ind, pastInd - ind);
						separatedStrs.Add(tempStr);
					}
					

					if (delBracket)
						pastInd += closeBracket.Length;
				}
			}
		}
		
		return separatedStrs;
	}

	/// <summary>
	/// Returns plain strings and tagDescription objects in text order; tags are not matched to
	/// their closing tags.
	/// </summary>
	public static Queue<object> proceedString(string strToProceed)
	{
		Queue<object> output = new Queue<object>();
		// сначала разделяем строку по тегам и дженериком на объекты или строки
		List<string> onlyTagsNGenericArray = separateString(strToProceed, "<", ">", false);

		tagDescription currentTag = null;

		// проходим по строке
		foreach(string str in onlyTagsNGenericArray)
		{
			// создаем класс тэга
			if (str.StartsWith("<"))
			{
				currentTag = new tagDescription();

				int shiftFlag = 0;

				currentTag.type = tagDescription.tagType.OpenTag;
				if (str.StartsWith("</"))
				{
					currentTag.type = tagDescription.tagType.CloseTag;
					shiftFlag = 1;
				}

				if (str.EndsWith("/>"))
				{
					currentTag.type = tagDescription.tagType.StandaloneTag;
				}

				// The name ends at the first space, tab, slash or '>' after the optional '/'; tabIndex
				// counts without that '/', so "</font>" gives "font" as "<font>" does.
				int tabIndex = str.IndexOfAny(new char[]{' ','\t','/','>'}, 1 + shiftFlag) - shiftFlag;

				// достаем имя тэга
				currentTag.tagName = str.Substring(1 + shiftFlag, tabIndex - 1);

				// парсим его параметры
				List<string> separatedStrings = separateString(str.Substring(tabIndex + shiftFlag + 1), "=\"", "\"");

				// Parameters come in name/value pairs from splitting on =" and "; a trailing odd
				// part is ignored and a repeated name throws.
				for (int i = 0; i< separatedStrings.Count/2; i++)
				{
					currentTag.parameters.Add(separatedStrings[i*2].Trim(), separatedStrings[i*2+1].Trim());
				}

				output.Enqueue(currentTag);

				separatedStrings = null;
			}
			else
			{
				output.Enqueue(str);
			}
		}

		return output;
	}
}
