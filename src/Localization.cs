using UnityEngine;
using System.Collections.Generic;
using System;

public class Localization
{
	private const string localFileAsset = "Localization/Local";
	private const string defaultLocal = "English";
	//////////////////////////////////////////////
	
	private TextAsset localFile = null; // файл локализации
	private Dictionary<string, string> localDict = new Dictionary<string, string>(); // парсенный словарь локализаций
	
	private string systemLang_;
	public string systemLang
	{
		get
		{
			return systemLang_;
		}
		// The DefaultLanguage resource, when present and non-empty, overrides whatever language is
		// passed in.
		private set
		{
			systemLang_ = value;
			TextAsset defaultLang = Resources.Load("DefaultLanguage") as TextAsset;
			if (defaultLang != null)
			{
				string tx = defaultLang.text;
				if (tx != string.Empty)
				{
					systemLang_ = tx;
				}
			}
		}
	}
	
	/////////////////////////////////////////
	
	public Localization()
	{
		localFile = loadLocalFile();
		
		if (localFile)
		{
			// lines[0] is the header row holding language names as column titles.
			string[] lines = localFile.text.Split(new string[]{"\n"}, StringSplitOptions.None); // получаем строки
			
			string[] words = null;
			
			// узнаем какой языковой столбец использовать
			systemLang = GetApplicationSystemLanguage();
			
			
			int def = findLocalColumn(lines[0], defaultLocal); // узнаем какой столбец локализации использовать, дефолтный
			// -1 when the device language has no column; the next line falls back to the default
			// column.
			int curLoc = findLocalColumn(lines[0], systemLang); // системный
			
			if (curLoc == -1) 	curLoc = findLocalColumn(lines[0], defaultLocal); // проверка наличие столбца
			
			
			string str = string.Empty;
			foreach (string line in lines) // проходим по строкам
			{
				words = line.Split(new char[]{'\t'}, StringSplitOptions.None); // разделяем строку на слова
				
				// A line whose first cell is empty or starts with "//" is skipped; the key is the
				// first cell, brackets included.
				if (words[0] == string.Empty || words[0].StartsWith("//")) continue; // если пустая или закоментирована - пропускаем
				str = string.Empty;
				
				// An empty cell, or a row too short for the chosen column, falls back to the default
				// column; a row too short for that too keeps an empty value.
				if (curLoc < words.Length)  // пробуем найти перевод на системном языке
				{
					str = words[curLoc];
					if (String.IsNullOrEmpty(str)) { // если не нашли - пишем дефолтное значение
						str = words[def];
					}
				}
				else if (def < words.Length) str = words[def];
				
				// Add throws on a duplicate key, so every key must appear once in the table.
				localDict.Add (words[0], str); // читаем в словарь
			}
		}

	}
	
	private TextAsset loadLocalFile()
	{
		return Resources.Load(localFileAsset) as TextAsset;
	}
	
	public string getLocalizedString (string key)
	{
		string outString = string.Empty;
		// Bracketed parts are kept with their brackets so they match keys; unknown keys pass
		// through unchanged, e.g. "[x] ok" stays "[x] ok" if "[x]" is missing.
		List<string> strings = RichTextParser.separateString(key,"[","]",false); // делим локализованную строку на слова, если они содержат кавычки, то пробуем найти в словаре, если найдено значение - подставляем
		foreach (string s in strings)
		{
			if (s.StartsWith("[") && s.EndsWith("]")) {
				if (localDict.ContainsKey(s)) {
					outString += localDict[s];
				}else{
					outString += s;
				}
			}else{
				outString += s;
			}
		}
		return outString;
	}
	
	
	
	///////////////////////////////////////////
	private int findLocalColumn(string columns, string localName)
	{
		return Array.FindIndex<string>(columns.Split (new char[]{'\t'}),delegate (string obj){ // ищем столбец с соответствующим названием синхронизации
			return obj == localName; // название текущей системной локализации
		});
	}
	
	private string GetApplicationSystemLanguage()
	{
		string locale = "Unknown";
		// Uses the Java Locale API, so this runs only on Android; the name is the language's
		// English display name, matching the header titles.
		AndroidJavaClass localeClass = new AndroidJavaClass("java/util/Locale");
		AndroidJavaObject localeDft = localeClass.CallStatic<AndroidJavaObject>("getDefault");
		AndroidJavaObject usLocale = localeClass.GetStatic<AndroidJavaObject>("US");
		locale = localeDft.Call<string>("getDisplayLanguage", usLocale);
		return locale;
	}
}
