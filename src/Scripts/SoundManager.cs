/*
 * Persistent singleton that plays music, ambience and sound effects and keeps stepped volume
 * settings in PlayerPrefs. Each setting is an index into volSteps. The music step sets the music
 * source's own volume, while the effects step sets the global AudioListener volume and the ambient
 * source. Because PlayMusic makes the music source ignore listener volume, the two settings stay
 * independent. Start loads the saved steps, clamps them and writes them back, then picks a random
 * starting track.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SoundManager : MonoBehaviour {
	public static SoundManager Instance = null;              
	public AudioSource musicSource;
	public AudioSource ambientSource;
	public AudioSource sfxSource;
	
	[Header("SFX clips")]
	public AudioClip menuClick;
	public AudioClip explosion;

	public AudioClip[] musicTrack;
	private int chosenTrack;
	
	/// <summary>
	/// Only two steps exist, so each setting is either off (0) or full (1).
	/// </summary>
	float[] volSteps = new float[] {0, 1 };
	int defaultMusicVolume = 3;
	/// <summary>
	/// Both defaults lie outside volSteps and Load clamps them, so with no saved prefs both
	/// settings start at step 1.
	/// </summary>
	int defaultSfxVolume = 4;
	int setMusicVolume = 3;
	int setSfxVolume = 4;
	int vol = 10;
	
	void Awake(){
		if( Instance == null ) {
			Instance = this;
		} else if (Instance != this) {
			Destroy ( gameObject );
		}
		DontDestroyOnLoad( gameObject );
	}
	
	public void Start () {
		Load();
		Save();
		
		AudioListener.volume = volSteps[setSfxVolume];
		// The integer Random.Range excludes its upper bound, so the index is a valid track
		// whenever musicTrack has entries.
		chosenTrack = UnityEngine.Random.Range (0, musicTrack.Length);
	}

	public void PauseAudio() {
		if (musicSource.isPlaying) {
			musicSource.Pause ();
		}
		if (ambientSource.isPlaying) {
			ambientSource.Pause ();
		}
	}

	public void UnPauseAudio() {
		musicSource.UnPause();
		ambientSource.UnPause();
	}

	public void StopMusic () {
		if ( musicSource.isPlaying ) {
			musicSource.Stop ();
		}
	}
	
	public void PlayMusic (AudioClip clip) {
		PlayAmbient ();

		musicSource.Stop ();
		musicSource.clip = clip;
		// Exempts music from AudioListener.volume so the effects setting does not silence it.
		musicSource.ignoreListenerVolume = true;
		musicSource.Play ();
	}

	public void PlayAmbient () {
		if ( !ambientSource.isPlaying ) {
			ambientSource.Play ();
		}
	}
	public void PlaySfx (AudioClip clip) {
		MyDebug.Log("PlaySfx "+clip.name);
		// There is only one sfxSource, so a new effect cuts off the one still playing.
		if (sfxSource.isPlaying) {
			sfxSource.Stop ();
		}
		sfxSource.clip = clip;
		sfxSource.Play ();
	}

	public void Reset () {
		MyDebug.Log("soundmanager resets");
		musicSource.volume  	= volSteps [setMusicVolume];
		AudioListener.volume 	= volSteps [setSfxVolume];
		ambientSource.volume 	= volSteps [setSfxVolume];
	}

	public void GameStart () {
		Reset();
	}

	public void PlayMusic () {
		if (musicSource.isPlaying)	return;
		// Resets an index that falls outside the track list to the first track before playing.
		if (chosenTrack >= musicTrack.Length || chosenTrack < 0)	chosenTrack = 0;
		PlayMusic (musicTrack [chosenTrack]);
	}

	/// <summary>
	/// Moves the track index forward without playing; the next PlayMusic() call uses it.
	/// </summary>
	public void ChangeTrack () {
		chosenTrack++;
		if (chosenTrack >= musicTrack.Length)	chosenTrack = 0;
	}

	public void NextTrack () {
		chosenTrack++;
		if (chosenTrack >= musicTrack.Length)	chosenTrack = 0;
		PlayMusic (musicTrack [chosenTrack]);
	}

	public void PreviousTrack () {
		chosenTrack--;
		if (chosenTrack < 0)	chosenTrack = musicTrack.Length - 1;
		PlayMusic (musicTrack [chosenTrack]);
	}

	public int getMusVol() {
		return setMusicVolume;
	}
	
	public int getSfxVol () {
		return setSfxVolume;
	}

	public float getMusVolPercent() {
		return volSteps[setMusicVolume];
	}

	public float getSfxVolPercent () {
		return volSteps [setSfxVolume];
	}

	public void sfxExplosion () {
		MyDebug.Log("sfxExplosion");
		PlaySfx (explosion);
	}

	/// <summary>
	/// suunta is reduced to -1, 0 or 1, so one call moves at most one step. The step wraps around:
	/// from 1, adding 1 gives 2, which becomes 0 and stops the music; from 0, subtracting 1 gives
	/// -1, which becomes 1.
	/// </summary>
	public void MusicVolume(int suunta){
		if (suunta < 0)
			suunta = -1;
		else if (suunta > 0)
			suunta = 1;
		
		setMusicVolume += suunta;
		
		if (setMusicVolume >= volSteps.Length) {
			setMusicVolume = 0;
			if ( musicSource.isPlaying ) 	musicSource.Stop();
		} else if (setMusicVolume < 0) {
			setMusicVolume = volSteps.Length - 1;
		}
		
		musicSource.volume = volSteps [setMusicVolume];
		Save();
		PlaySfx(menuClick);
	}
	
	/// <summary>
	/// Wraps the same way as MusicVolume but stops nothing; the new step applies to every sound
	/// that follows AudioListener.volume.
	/// </summary>
	public void SFXVolume(int suunta){
		if (suunta < 0)
			suunta = -1;
		else if (suunta > 0)
			suunta = 1;
		
		setSfxVolume += suunta;
		
		if (setSfxVolume >= volSteps.Length) {
			setSfxVolume = 0;
		} else if (setSfxVolume < 0) {
			setSfxVolume = volSteps.Length - 1;
		}
		
		AudioListener.volume = volSteps [setSfxVolume];
		Save();
		PlaySfx(menuClick);
	}
	
	public string strMusicVolume(){
		// Step value 1 gives round(10) = 10, times 10, which displays as "100%"; step 0 displays
		// as "OFF".
		int vol = (int)Mathf.Round(volSteps[setMusicVolume]*10);
		vol *= 10;
		string MusVol;
		if (vol > 0)
			MusVol = vol + "%";
		else
			MusVol = "OFF";
		return MusVol;
	}
	
	public string strSFXVolume(){
		string SFX;
		int vol = (int)Mathf.Round(volSteps[setSfxVolume]*10);
		vol *= 10;
		
		if (vol > 0)
			SFX = vol + "%";
		else
			SFX = "OFF";
		return SFX;
	}
	
	void Save(){
		PlayerPrefs.SetInt("MusicVolStep", setMusicVolume);
		PlayerPrefs.SetInt("SfxVolStep", setSfxVolume);
	}
	
	/// <summary>
	/// Saved steps are clamped into the index range of volSteps, so a stored value cannot index
	/// past the array.
	/// </summary>
	void Load(){
		if (PlayerPrefs.HasKey("MusicVolStep")) {
			setMusicVolume = PlayerPrefs.GetInt ("MusicVolStep");
			setMusicVolume = Mathf.Clamp(setMusicVolume, 0, volSteps.Length - 1);
		} else {
			setMusicVolume = Mathf.Clamp(defaultMusicVolume, 0, volSteps.Length - 1);
		}
		
		if (PlayerPrefs.HasKey("SfxVolStep")) {
			setSfxVolume = PlayerPrefs.GetInt ("SfxVolStep");
			setSfxVolume = Mathf.Clamp(setSfxVolume, 0, volSteps.Length - 1);
		} else {
			setSfxVolume = Mathf.Clamp(defaultSfxVolume, 0, volSteps.Length - 1);
		}
		
		AudioListener.volume = volSteps [setSfxVolume];
		musicSource.volume = volSteps [setMusicVolume];
	}

	public void Delete () {

	}
}
