using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Tag degli aggiornamenti delle carte gia' scaricati, da saltare.
/// ANIMAL_ServerUpdateCards li scrive in "update.bin" (PlayerPrefs): numero e tag;
/// qui si rileggono al primo uso.
/// </summary>
public class ANIMAL_SkipUpdate
{
	static List<string> _tag = null;

	public static List<string> TAG
	{
		get
		{
			if (_tag == null)
			{
				_tag = new List<string>();

				Util_File file = Util_File.OpenRead("update.bin", true, false);
				if (file != null)
				{
					int count = file.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						_tag.Add(file.ReadString());
					}
					file.Close(false, false);
				}
			}

			return _tag;
		}
	}

	public static bool Contains(string tag)
	{
		return TAG.Contains(tag);
	}

	public static void Add(string tag)
	{
		if (!TAG.Contains(tag))
			TAG.Add(tag);
	}
}
