/*
 * Plays sound effects and looping background music from Resources clips under "Audio/". Create
 * builds, on first use, one root object that is kept across scene loads. It holds the music source
 * and a pool of effect sources that grows on demand. Playback needs both the runtime Enable flag
 * and the music or effect choice saved in PlayerPrefs to be on.
 */
using UnityEngine;
using System.Collections.Generic;

//----------------------------------------------------------------------------
// Suoni ed effetti per nome (Resources "Audio/<nome>") e musica di sottofondo.
// Musica ed effetti si accendono e spengono dal menu "More": la scelta e il
// volume della musica restano nei PlayerPrefs.
public class Util_AudioManager
{
	const string kPath			= "Audio/";
	const string kMusic			= "_music";
	const string kSfx			= "_sfx";
	const string kVolumeMusic	= "_volumeMusic";

	static GameObject			_root	= null;
	static AudioSource			_music	= null;
	static List<AudioSource>	_sfxs	= new List<AudioSource>();
	/// <summary>
	/// The runtime master switch. It is not saved and starts as on.
	/// </summary>
	static bool					_enable	= true;

	// sorgenti audio su un oggetto che resta tra le scene
	static void Create()
	{
		// Repeated calls reuse the same root and sources.
		if (_root != null)
			return;

		_root = new GameObject("Util_AudioManager");
		Object.DontDestroyOnLoad(_root);

		_music = _root.AddComponent<AudioSource>();
		_music.loop = true;
		_music.volume = CurrentVolumeMusic;

		_sfxs.Clear();
	}

	public static bool Enable
	{
		set
		{
			_enable = value;

			// Turning the switch off stops everything. Turning it on resumes only the music, and
			// only if a clip is already assigned.
			if (!_enable)
			{
				StopSfxs();
				if (_music != null)
					_music.Stop();
			}
			else if (IsEnableMusic() && _music != null && _music.clip != null && !_music.isPlaying)
			{
				_music.Play();
			}
		}
	}

	//----------------------------------------------------------------------------
	// EFFETTI
	public static void Play(string name, float delay = 0)
	{
		if (!_enable || !IsEnableSfx())
			return;

		AudioClip clip = Resources.Load<AudioClip>(kPath + name);
		// The method returns before Create, so a missing clip never builds the root.
		if (clip == null)
			return;

		Create();

		AudioSource source = null;
		// The first idle source is reused. A new source is added only when all are busy, so the
		// pool grows to the largest number of effects played at once.
		foreach (AudioSource s in _sfxs)
		{
			if (!s.isPlaying)
			{
				source = s;
				break;
			}
		}
		if (source == null)
		{
			source = _root.AddComponent<AudioSource>();
			_sfxs.Add(source);
		}

		source.clip = clip;
		source.PlayDelayed(delay);
	}

	public static bool IsSfxPlay(string name)
	{
		foreach (AudioSource s in _sfxs)
		{
			if (s != null && s.isPlaying && s.clip != null && s.clip.name == name)
				return true;
		}

		return false;
	}

	public static void StopSfxs()
	{
		foreach (AudioSource s in _sfxs)
		{
			if (s != null)
				s.Stop();
		}
	}

	public static void EnableSfx()
	{
		PlayerPrefs.SetInt(kSfx, 1);
		PlayerPrefs.Save();
	}

	public static void DisableSfx()
	{
		PlayerPrefs.SetInt(kSfx, 0);
		PlayerPrefs.Save();

		StopSfxs();
	}

	public static bool IsEnableSfx()
	{
		// A missing key reads as 1, so effects stay on until DisableSfx is called. Music uses the
		// same default.
		return PlayerPrefs.GetInt(kSfx, 1) == 1;
	}

	//----------------------------------------------------------------------------
	// MUSICA
	public static void PlayMusic(string name)
	{
		Create();

		// If the same track is already playing, it is left alone, so asking for it again does not
		// restart it.
		if (_music.clip != null && _music.clip.name == name && _music.isPlaying)
			return;

		_music.Stop();
		// The clip is assigned even while music is off, so EnableMusic or Enable can start it
		// later.
		_music.clip = Resources.Load<AudioClip>(kPath + name);

		if (_enable && IsEnableMusic() && _music.clip != null)
			_music.Play();
	}

	public static void EnableMusic()
	{
		PlayerPrefs.SetInt(kMusic, 1);
		PlayerPrefs.Save();

		if (_enable && _music != null && _music.clip != null && !_music.isPlaying)
			_music.Play();
	}

	public static void DisableMusic()
	{
		PlayerPrefs.SetInt(kMusic, 0);
		PlayerPrefs.Save();

		if (_music != null)
			_music.Stop();
	}

	public static bool IsEnableMusic()
	{
		return PlayerPrefs.GetInt(kMusic, 1) == 1;
	}

	public static void VolumeMusic(float volume)
	{
		PlayerPrefs.SetFloat(kVolumeMusic, volume);
		PlayerPrefs.Save();

		Create();
		_music.volume = volume;
	}

	public static float CurrentVolumeMusic
	{
		get { return PlayerPrefs.GetFloat(kVolumeMusic, 1.0f); }
	}
}
