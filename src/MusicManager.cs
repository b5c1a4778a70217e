using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Music and sound effects, reached through static calls. Sounds are loaded from "Sounds/", music
/// tracks from "Music/". Volumes come from the user's settings.
/// </summary>
public class MusicManager : MonoBehaviour
{
	private const string MAP_TRACK = "Track_1";
	private static readonly string[] MATCH3_TRACKS = { "Track_2", "Track_3", "Track_4", "Track_5" };

	private static MusicManager _instance;
	private static float _musicVolume = 1f;
	private static float _soundVolume = 1f;

	private AudioSource _music;
	private AudioSource _sounds;
	private readonly Dictionary<string, float> _singleSoundsEnd = new Dictionary<string, float>();

	private void Awake()
	{
		_instance = this;
		_music = gameObject.AddComponent<AudioSource>();
		_music.loop = true;
		_music.volume = _musicVolume;
		_sounds = gameObject.AddComponent<AudioSource>();
		_sounds.volume = _soundVolume;
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public static AudioClip getSoundClip(string name)
	{
		return Resources.Load<AudioClip>("Sounds/" + name);
	}

	public static AudioClip GetSound(string name)
	{
		return getSoundClip(name);
	}

	public static void playSound(string name)
	{
		playSound(getSoundClip(name));
	}

	public static void playSound(AudioClip clip)
	{
		if (_instance == null || clip == null)
		{
			return;
		}
		_instance._sounds.PlayOneShot(clip);
	}

	/// <summary>
	/// Plays the sound unless the same sound is still playing.
	/// </summary>
	public static void playSingleSound(string name)
	{
		if (_instance == null)
		{
			return;
		}
		float end;
		if (_instance._singleSoundsEnd.TryGetValue(name, out end) && end > Time.time)
		{
			return;
		}
		AudioClip clip = getSoundClip(name);
		_instance._singleSoundsEnd[name] = Time.time + clip.length;
		playSound(clip);
	}

	/// <summary>
	/// Starts the track looped, fading the music in over fadeTime seconds.
	/// </summary>
	public static void PlayTrack(string name, float fadeTime)
	{
		if (_instance == null)
		{
			return;
		}
		AudioSource music = _instance._music;
		music.Stop();
		music.clip = Resources.Load<AudioClip>("Music/" + name);
		music.Play();
		music.volume = 0f;
		setMusicVolume(_musicVolume, fadeTime);
	}

	public static void PlayMapTrack()
	{
		PlayTrack(MAP_TRACK, 1f);
	}

	/// <summary>
	/// Plays one of the match-three tracks, another than the user's last one.
	/// </summary>
	public static void PlayMatch3Tracks()
	{
		UserData user = Singleton<GameManager>.Instance.Settings.User;
		List<string> tracks = new List<string>(MATCH3_TRACKS);
		tracks.Remove(user.LastMatch3Track);
		user.LastMatch3Track = tracks[Random.Range(0, tracks.Count)];
		PlayTrack(user.LastMatch3Track, 1f);
	}

	/// <summary>
	/// Sets the music volume, reached over time seconds. A volume set here is also the one tracks
	/// start with.
	/// </summary>
	public static void setMusicVolume(float volume, float time = 0f)
	{
		_musicVolume = volume;
		if (_instance == null)
		{
			return;
		}
		AudioSource music = _instance._music;
		LeanTween.cancel(_instance.gameObject);
		if (time <= 0f)
		{
			music.volume = volume;
			return;
		}
		LeanTween.value(_instance.gameObject, music.volume, volume, time).setOnUpdate((float val) =>
		{
			music.volume = val;
		});
	}

	public static void setSoundVolume(float volume)
	{
		_soundVolume = volume;
		if (_instance != null)
		{
			_instance._sounds.volume = volume;
		}
	}
}
