// Stands in for the "INI Parser" Unity asset (class INIParser); the parsing is done by the ini-parser-netstandard package.
using System;
using System.Globalization;
using IniParser.Model;
using IniParser.Parser;

public class INIParser
{
	// 0 when the last Open succeeded.
	public int error = 0;

	IniData _data;

	public void OpenFromString(string str)
	{
		Close();
		error = 1;
		if (str == null) return;
		try {
			IniDataParser parser = new IniDataParser();
			parser.Configuration.AllowDuplicateKeys = true;
			parser.Configuration.OverrideDuplicateKeys = true;
			parser.Configuration.AllowDuplicateSections = true;
			parser.Configuration.AllowKeysWithoutSection = true;
			_data = parser.Parse(str);
			if (_data != null) error = 0;
		}
		catch (Exception) {
			_data = null;
		}
	}

	public void Close()
	{
		_data = null;
	}

	/// <summary>
	/// Only int and float readers exist here, while the INI Parser asset also reads strings,
	/// booleans and more.
	/// </summary>
	public int ReadValue(string SectionName, string Key, int DefaultValue)
	{
		int result;
		string value = Lookup(SectionName, Key);
		return value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : DefaultValue;
	}

	public float ReadValue(string SectionName, string Key, float DefaultValue)
	{
		float result;
		string value = Lookup(SectionName, Key);
		return value != null && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : DefaultValue;
	}

	string Lookup(string section, string key)
	{
		if (_data == null || !_data.Sections.ContainsSection(section)) return null;
		KeyDataCollection keys = _data.Sections[section];
		return keys.ContainsKey(key) ? keys[key].Trim() : null;
	}
}
