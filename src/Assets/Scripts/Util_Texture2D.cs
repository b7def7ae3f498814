using UnityEngine;
using System;
using System.IO;
using System.Linq;

public class Util_Texture2D 
{
	public delegate void DelegateErrorWriteFile(string file);	//*** signal when error save file on HDD
	public static event DelegateErrorWriteFile OnWriteFile;		//*** fire a signal when error save file on HDD
	
	/*! \brief It saves a texture on file and HDD. 
		
		\param file The path file to save on the HDD.
		\param texture The texture to save.
		\return No return value.
		\see Load method
	*/		
	public static void Save(string file, Texture2D texture)
	{	
		byte[] byteTexture = texture.EncodeToPNG();
		try
		{
			File.WriteAllBytes(Application.persistentDataPath + "/" + file, byteTexture);
		}
		catch (Exception)
		{
			if (OnWriteFile != null)
			{
				OnWriteFile(file);
			}
		}
	}
	
		/*! \brief Loaded a texture handle from HDD. 
		
		\param file The file on HDD to load.
		\return Returns a Texture2D object read from HDD.
		\see Save method
	*/
	public static Texture2D Load(string file)
	{
		byte[] byteTexture = System.IO.File.ReadAllBytes(Application.persistentDataPath + "/" + file);
		// 2x2 is only a starting size. LoadImage resizes the texture to the decoded image.
		Texture2D texture = new Texture2D(2, 2);
		texture.LoadImage(byteTexture);
		
		return texture;
	}
	
	/// <summary>
	/// Returns null when the file is missing. Other exceptions propagate. The sprite is centred at
	/// 40 pixels per unit.
	/// </summary>
	public static Sprite CreateSpriteFromFile(string file)
	{
		try
		{
			Texture2D dec = Load(file);
			if(dec != null)
			{ 
				Sprite sp = Sprite.Create(dec, new Rect(0, 0, dec.width, dec.height), new Vector2(0.5f, 0.5f), 40); 
				
				return sp; 
			}
		}
		catch(FileNotFoundException)
		{
			DebugConsole.LogError("- Error load texture:" + file + ", from HDD" );
			return null;
		}
		return null;
	}
}
