/*
 * Serializes ints, uints, bools, scaled floats and length-prefixed UTF-8 strings into a growable
 * byte buffer, and reads them back with a cursor. A writer from OpenWrite or a reader from
 * OpenRead targets a file under persistentDataPath, a PlayerPrefs key or a Base64 string, and
 * PlayerPrefs or string data is compressed with Util_Compress. Every name carries the static
 * prefix set by UseTag, and PlayerPrefs saves are listed under the tagged key __files__. The data
 * has no type markers, so reads must follow the writer's order. Close commits a writer's data.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;
using System.IO;

/// <summary>
/// Thrown when a write is attempted on an instance opened for reading. Message returns the text
/// passed in.
/// </summary>
public class Util_FileExceptionErrorMode : System.Exception
{
	string _message;

	public Util_FileExceptionErrorMode(string message)
	{
		_message = message;
	}

	public override string Message  { get { return _message; } }
}

/// <summary>
/// Thrown when a read would go past the end of the loaded buffer.
/// </summary>
public class Util_FileExceptionReadOverBuffer : System.Exception
{
	string _message;
	
	public Util_FileExceptionReadOverBuffer(string message)
	{
		_message = message;
	}
	
	public override string Message  { get { return _message; } }
}

public class Util_File 
{
	/// <summary>
	/// Fixes whether the buffer is filled by writes or consumed by reads. Every Write method
	/// rejects kRead.
	/// </summary>
	public enum Type
	{
		kWrite = 0,
		kRead = 1,
	}
	

	/// <summary>
	/// In write mode it grows as needed and only its first _pos bytes are saved. In read mode it
	/// holds the whole decoded content.
	/// </summary>
	byte[] 			_buffer; 
	/// <summary>
	/// Cursor shared by reads and writes. Each call advances it by the bytes it handled.
	/// </summary>
	int 			_pos;
	Type			_currentType;
	/// <summary>
	/// Tag-prefixed name, used both as the PlayerPrefs key and as the file name under
	/// persistentDataPath.
	/// </summary>
	string 			_fileName = string.Empty;
	/// <summary>
	/// Set by the first Close so that later calls return an empty string and do nothing.
	/// </summary>
	bool 			_closed;


	
	/// <summary>
	/// Read mode fills _buffer from one source, tried in this order: the string itself, a
	/// PlayerPrefs key, then the file on disk. An empty string or empty PlayerPrefs value leaves
	/// _buffer null. Write mode allocates sizebuffer bytes.
	/// </summary>
	public Util_File(string file, Type type, int sizebuffer = 32768, bool fromPlayerPrefs = false, bool fromString = false)
	{
		_currentType 	= type;
		// After UseTag("p1"), a file named "save" becomes "p1_save".
		_fileName 		= _TAG + file;
		_closed 		= false;
		
		if(type == Type.kRead) 
		{
			if(fromString)
			{
				if(string.IsNullOrEmpty(file))
				{
					return;
				}
				
				// Here file holds the data itself: Base64 text of compressed bytes, as returned by
				// Close with toString.
				byte[] bytes = Convert.FromBase64String(file);
				_buffer = Util_Compress.Decompress(bytes);
				
				return;
			}
		
			if(fromPlayerPrefs)
			{
				if(string.IsNullOrEmpty(PlayerPrefs.GetString(_fileName)))
				{
				return;
				}
				
				string data = PlayerPrefs.GetString(_fileName);
				byte[] bytes = Convert.FromBase64String(data);
				_buffer = Util_Compress.Decompress(bytes);
				
				return;
			}
			
			// ReadAllBytes throws if the file is missing, so OpenRead checks Exists first.
			_buffer			= File.ReadAllBytes(Application.persistentDataPath + "/" + _fileName);
		}
		else 
			_buffer			= new byte[sizebuffer];
	}
	
	/// <summary>
	/// Size of the data loaded for reading. A writer reports 0, not its current position.
	/// </summary>
	public int Length
	{ 
		get 
		{
			switch(_currentType)
			{
				case Type.kRead: return _buffer.Length;
				case Type.kWrite: return 0;
			}

			return 0;
		}
	}
	
	/// <summary>
	/// Shared by all instances. Changing it with UseTag points later opens, existence checks and
	/// the __files__ list at other names.
	/// </summary>
	static string _TAG = string.Empty;
	
	public static string TAG
	{
		get
		{
			return _TAG;
		}
	}
	
	public static void UseTag(string tag)
	{
		_TAG = tag + "_";
	}

	//----------------------------------------------------------------------------
	// Esiste nel PersistencyData?
	public static bool Exists(string file, bool fromPlayerPrefs = false)
	{
		// A PlayerPrefs entry counts as present only when its stored string is non-empty.
		// Otherwise the file on disk is checked.
		string realFileName = _TAG + file;
	
		if(fromPlayerPrefs)
		{
			string fileExist = PlayerPrefs.GetString(realFileName);
			
			if (string.IsNullOrEmpty(fileExist))
			{
				return false;
			}
			
			return true;
		}
		
		return File.Exists(Application.persistentDataPath + "/" + realFileName);
	}
	
	public static Util_File OpenRead(string _file, bool _fromPlayerPrefs = false, bool _fromString = false)
	{
		// String data skips the existence check, so an empty string still yields an instance. Its
		// buffer is null, and its reads return defaults.
		if(_fromString)
		{
			Util_File df = new Util_File(_file, Type.kRead, 32768, _fromPlayerPrefs, _fromString);
			return df;
		}
	
		if(Exists(_file, _fromPlayerPrefs)) 
		{
			Util_File df = new Util_File(_file, Type.kRead, 32768, _fromPlayerPrefs, _fromString);
			return df;
		}
		
		// Callers get null when nothing is stored under the tagged name.
		return null;
	}
	
	public static Util_File OpenWrite(string _file, int _sizebuffer = 32768)
	{
		
		// Starts at position 0 with a zeroed buffer. Nothing is persisted until Close.
		Util_File df = new Util_File(_file, Type.kWrite, _sizebuffer, false);
			
		return df;
	}
	
	//----------------------------------------------------------------------------
	// Scrive in un file
	public void Write(int value)
	{		
		if (_currentType == Type.kRead) { throw new Util_FileExceptionErrorMode("*** Error di tipo. Il file e' aperto in lettura"); }
		
		byte[] v = BitConverter.GetBytes(value);
		
		// An int takes 4 bytes. When they don't fit, the buffer grows by half once, e.g. from
		// 32768 to 49152 bytes.
		if (_pos + v.Length > _buffer.Length) 
		{
			Debug.LogWarning("*** Attenzione! Buffer ricreato per " + _fileName);
			ResizeBuffer((int)(_buffer.Length * 1.5f));
		}
		
		v.CopyTo(_buffer, _pos);
		
		_pos += v.Length;
	}

	public void Write(uint value)
	{		
		if (_currentType == Type.kRead) { throw new Util_FileExceptionErrorMode("*** Error di tipo. Il file e' aperto in lettura"); }
		
		// Same 4-byte layout as Write(int), read back by ReadUInt32.
		byte[] v = BitConverter.GetBytes(value);
		
		if (_pos + v.Length > _buffer.Length) 
		{
			Debug.LogWarning("*** Attenzione! Buffer ricreato per " + _fileName);
			ResizeBuffer((int)(_buffer.Length * 1.5f));
		}
		
		v.CopyTo(_buffer, _pos);
		
		_pos += v.Length;
	}
	
	public void Write(bool value)
	{		
		if (_currentType == Type.kRead) { throw new Util_FileExceptionErrorMode("*** Error di tipo. Il file e' aperto in lettura"); }
		
		// A bool takes one byte, matching the single byte ReadBoolean consumes.
		byte[] v = BitConverter.GetBytes(value);
		
		if (_pos + v.Length > _buffer.Length) 
		{
			Debug.LogWarning("*** Attenzione! Buffer ricreato per " + _fileName);
			ResizeBuffer((int)(_buffer.Length * 1.5f));
		}
		
		v.CopyTo(_buffer, _pos);
		
		_pos += v.Length;
	}
	
	public void Write(float value)
	{
		if (_currentType == Type.kRead) { throw new Util_FileExceptionErrorMode("*** Error di tipo. Il file e' aperto in lettura"); }
		
		// Stored as a fixed-point int in millionths: 1.5f becomes 1500000, and ReadSingle divides
		// it back. Digits past the sixth decimal are truncated, and magnitudes beyond about
		// 2147.48 don't fit an int.
		int i = (int)(value * 1000000.0f);
		
		Write(i);
	}
	
	public void Write(string value)
	{
		// A null value makes GetBytes throw ArgumentNullException. That exception is logged rather
		// than passed on, so nothing is written.
		try
		{
			if (_currentType == Type.kRead) { throw new Util_FileExceptionErrorMode("*** Error di tipo. Il file e' aperto in lettura"); }
		
			// Strings are UTF-8 bytes with a 4-byte length prefix: "abc" writes 3 and then 3
			// bytes, 7 bytes in all.
			byte[] v = Encoding.UTF8.GetBytes(value);
		
			// This resize only grows the buffer ahead of time. The nested Write calls repeat their
			// own checks.
			if (_pos + v.Length > _buffer.Length) 
			{
				Debug.LogWarning("*** Attenzione! Buffer ricreato per " + _fileName);
				ResizeBuffer((int)(_buffer.Length * 1.5f));
			}
			
			Write(v.Length);
			Write(v);
		}
		catch(ArgumentNullException e) { Debug.LogError(((System.ArgumentException)e).Message); }
	}
	
	public void Write(byte[] bytes)
	{		
		if (_currentType == Type.kRead) { throw new Util_FileExceptionErrorMode("*** Error di tipo. Il file e' aperto in lettura"); }
		
		if (_pos + bytes.Length > _buffer.Length) 
		{
			Debug.LogWarning("*** Attenzione! Buffer ricreato per " + _fileName);
			// Grows to at least the needed size, so a block larger than half the buffer still fits
			// after a single resize.
			ResizeBuffer(Math.Max((int)(_buffer.Length * 1.5f), _pos + bytes.Length));
		}
		
		bytes.CopyTo(_buffer, _pos);
		_pos += bytes.Length;
	}
	
	/// <summary>
	/// Copies raw UTF-16 code units at two bytes per char, so "ab" gives 4 bytes. It is separate
	/// from the UTF-8 encoding that Write(string) uses.
	/// </summary>
	public static byte[] GetBytes(string str)
	{
		byte[] bytes = new byte[str.Length * sizeof(char)];
		System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
		return bytes;
	}
	
	/// <summary>
	/// Inverse of GetBytes: each pair of bytes becomes one char.
	/// </summary>
	public static string GetString(byte[] bytes)
	{
		char[] chars = new char[bytes.Length / sizeof(char)];
		System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
		return new string(chars);
	}
	
	//----------------------------------------------------------------------------
	// Legge da un file
	public int ReadInt32()
	{
		// A reader with no loaded data returns 0 instead of throwing. Each Read method keeps this
		// default rule.
		if (_buffer == null) { return 0; }
		
		// Needs 4 bytes from _pos: with a 10-byte buffer and _pos 8 it throws.
		if (_pos + 4 > _buffer.Length)
		{
			throw new Util_FileExceptionReadOverBuffer("**** Errore overflow per il file " + _fileName);
		}
		
		int value 	= 	System.BitConverter.ToInt32(_buffer, _pos);
		_pos += 4;
		return value;
	}
	
	public uint ReadUInt32()
	{
		if (_buffer == null) { return 0; }
		
		if (_pos + 4 > _buffer.Length)
		{
			throw new Util_FileExceptionReadOverBuffer("**** Errore overflow per il file " + _fileName);
		}
		
		uint value 	= 	System.BitConverter.ToUInt32(_buffer, _pos);
		_pos += 4;
		return value;
	}
	
	public bool ReadBoolean()
	{
		if (_buffer == null) { return false; }
		
		// Needs one byte left. BitConverter.ToBoolean treats any non-zero byte as true.
		if (_pos + 1 > _buffer.Length)
		{
			throw new Util_FileExceptionReadOverBuffer("**** Errore overflow per il file " + _fileName);
		}
		
		bool value = (bool)System.BitConverter.ToBoolean(_buffer, _pos);
		
		_pos++;
		
		return value;
	}
	
	public float ReadSingle()
	{		
		if (_buffer == null) { return 0.0f; }
		
		// Consumes the 4-byte fixed-point int written by Write(float): 250000 reads back as 0.25.
		int 	i = (int)ReadInt32();
		float 	d = i / 1000000.0f;
		
		return d;
	}

	public string ReadString()
	{
		if (_buffer == null) { return string.Empty; }
		
		// Reads the length prefix first. The bound check then makes sure that many bytes remain
		// after the prefix.
		int size = ReadInt32();
		
		if (_pos + size > _buffer.Length)
		{
			throw new Util_FileExceptionReadOverBuffer("**** Errore overflow per il file " + _fileName);
		}
		
		try
		{
			byte[] result = new byte[size];
		
			for (int i = 0; i < size; i++)	
			{
				result[i] = _buffer[_pos + i];
			}
			
			_pos += size;
			
			return Encoding.UTF8.GetString(result, 0, result.Length);
		}
		catch(System.OverflowException)
		{
			// An overflow while copying is logged with the size and rethrown as a read-over-buffer
			// error.
			Debug.LogWarning("Exception: size = " + size);
			
			throw new Util_FileExceptionReadOverBuffer("**** Errore overflow per il file " + _fileName);
		}
	}
	
	/// <summary>
	/// Drops a name from the __files__ list in both its plain and tagged forms, then deletes its
	/// data. In PlayerPrefs mode both keys are deleted. On disk the path uses the name without the
	/// tag.
	/// </summary>
	public static void RemoveFile(string file, bool fromPlayerPrefs = true)
	{
		string realFileName = file;

		// Tolgo il file da cancellare dall'elenco <files>
		// Es. <files>file1;file2;
		
		string   files         	= PlayerPrefs.GetString(_TAG + "__files__", string.Empty);
		string[] _listOffiles 	= files.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);

		string result = string.Empty;

		// Rebuilds the list without the entry and keeps the trailing ';' format: removing p1_a
		// from "p1_a;p1_b;" gives "p1_b;".
		foreach(string f in _listOffiles)
		{
			if(f == realFileName || f == _TAG+file) continue;

			result = result + f + ";";
		}

		PlayerPrefs.SetString(_TAG + "__files__", result);


		// Cancello il file vero e proprio dalle PlayerPrefs
		if(fromPlayerPrefs) 
		{
			PlayerPrefs.DeleteKey(realFileName);
			PlayerPrefs.DeleteKey(_TAG + realFileName);
		}
		else
		File.Delete(Application.persistentDataPath + "/" + realFileName);

		PlayerPrefs.Save();
			
		DebugConsole.LogWarning(" *** removed " + file);
	}
	
	/// <summary>
	/// Deletes every name in the __files__ list, either as PlayerPrefs keys or as files under
	/// persistentDataPath, then empties the list. Entries are the tagged names that Close recorded.
	/// </summary>
	public static void RemoveAllFiles(bool fromPlayerPrefs = true)
	{
		string         files      	= PlayerPrefs.GetString(_TAG + "__files__", string.Empty);
		string[] 	   _listOffiles	= files.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
		
		foreach(string f in _listOffiles)
		{
			if(fromPlayerPrefs) PlayerPrefs.DeleteKey(f);
			else File.Delete(Application.persistentDataPath + "/" + f);
		}
		
		PlayerPrefs.SetString(_TAG + "__files__", string.Empty);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Returns the names in the current tag's __files__ list without checking that their data still
	/// exists.
	/// </summary>
	public static List<string> DumpFiles()
	{
		List<string> files 	= new List<string>();
		string   	 _files = PlayerPrefs.GetString(_TAG + "__files__", string.Empty);;
		
		string[] _listOfFiles = _files.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
		
		foreach(string f in _listOfFiles)
		{
			files.Add(f);
		}
		
		return files;
	}
	
	//----------------------------------------------------------------------------
	// Chiusura automatica del file. Se il file viene aperto in scrittura viene 
	// salvato in fase di chiusura
	public string Close(bool toPlayerPrefs = false, bool toString = false)
	{
		// A second Close returns an empty string and writes nothing.
		if (_closed) { return string.Empty; }
	
		_closed	= true;
			
		// toPlayerPrefs takes precedence over toString. Both keep only the first _pos written
		// bytes, compress them, encode them as Base64 and return that text.
		if(toPlayerPrefs)
		{
			byte[] bytes2 			= new byte[_pos];
			System.Buffer.BlockCopy(_buffer, 0, bytes2, 0, _pos);
			
			string outback 			= Convert.ToBase64String(Util_Compress.Compress(bytes2));
			string  _files 			= PlayerPrefs.GetString(_TAG + "__files__", string.Empty);
			
			List< string > _files2 	= new List< string >();
			
			// Merges the existing list with this name and drops duplicates, so repeated saves of
			// one file keep a single entry.
			string[] _listOfFiles 	= _files.Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
			
			foreach(string f in _listOfFiles)
			{
				if(!_files2.Contains(f)) _files2.Add(f);
			}
			
			if(!_files2.Contains(_fileName)) _files2.Add(_fileName);
			
			string files = string.Empty;
			
			foreach(string f in _files2)
			{
				files = files + f; files = files + ";";
			}
			
			PlayerPrefs.SetString(_TAG + "__files__", files);

			// The new Base64 text replaces any earlier value under the tagged name.
			PlayerPrefs.DeleteKey(_fileName);
			PlayerPrefs.SetString(_fileName,   		  outback);

			// Save flushes PlayerPrefs so the list and the data persist together.
			PlayerPrefs.Save();
			
			// Returns before _pos is reset. The instance stays closed either way.
			return outback;
		}
		else if(toString)
		{
			byte[] bytes2 = new byte[_pos];
			System.Buffer.BlockCopy(_buffer, 0, bytes2, 0, _pos);
			
			// This text can be passed to OpenRead with _fromString set to read the same values
			// back.
			string outBytes		= Convert.ToBase64String(Util_Compress.Compress(bytes2));

			return outBytes;
		}
		else
		{
			// Only a writer touches disk here. A reader's Close just marks it closed and resets
			// the position.
			switch(_currentType)
			{
				case Type.kWrite:
						
						byte[] bytes = new byte[_pos];
						System.Buffer.BlockCopy(_buffer, 0, bytes, 0, _pos);
						
						// Overwrites any existing file with the tagged name under
						// persistentDataPath.
						System.IO.File.WriteAllBytes(Application.persistentDataPath + "/" + _fileName, bytes);
			
					break;

				case Type.kRead: break;
			}
		}

		_pos		= 0;

		return string.Empty;
			
	}
	
	/// <summary>
	/// Array.Resize keeps the existing bytes and zero-fills the added space.
	/// </summary>
	void ResizeBuffer(int size)
	{
		System.Array.Resize<byte>(ref _buffer, size);
	}
}
