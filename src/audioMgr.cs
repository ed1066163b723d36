/*
 * Plays background music and named sound effects from one persistent object. The first instance
 * registers itself as inst and survives scene loads, while later copies destroy themselves.
 * Effects are looked up by name in a dictionary built in Awake and play only when
 * Settings.SoundsEnabled is true; music is started, faded out, and restored to the MusicVolume
 * setting.
 */
using UnityEngine;
using System.Collections.Generic;
public class audioMgr : MonoBehaviour  
{
	public AudioClip hitAudioClip;
	public AudioClip wooshClip;
	public AudioClip bgmClip;
	public AudioClip buttonClickClip;
	public AudioClip avatarSlideClip;
	public AudioClip levelCompleteClip;
	public AudioClip piecePlaceClip;
	public AudioClip rocksEntryClip;
	public AudioClip rocksExitClip;
	public static audioMgr inst;
	
	/// <summary>
	/// Keys are the effect clip field names; bgmClip is not registered, and an unregistered name
	/// throws KeyNotFoundException before the play methods reach their null check.
	/// </summary>
	private Dictionary<string, AudioClip> dic;
	
	private void Awake() {
		if (inst != null) {
			Destroy(gameObject);
			return;
		}
		inst = this;
		DontDestroyOnLoad(gameObject);
		dic = new Dictionary<string, AudioClip>();
		dic.Add("hitAudioClip",hitAudioClip);
		dic.Add("wooshClip",wooshClip);
		dic.Add("buttonClickClip",buttonClickClip);
		dic.Add("avatarSlideClip",avatarSlideClip);
		dic.Add("levelCompleteClip",levelCompleteClip);
		dic.Add("piecePlaceClip",piecePlaceClip);
		dic.Add("rocksEntryClip",rocksEntryClip);
		dic.Add("rocksExitClip",rocksExitClip);
	}
	
	public void EnsureMusicIsPlaying() {
		// StopMusic's fade is cancelled, and the volume it lowered is set again, since only
		// OffDaSound would restore it.
		iTween.Stop(gameObject);
		audio.volume = Settings.GetVal<float>("MusicVolume");
		if (!audio.isPlaying) {
			audio.clip = bgmClip;
			audio.loop = true;
			audio.Play();
		}
	}
	
	/// <summary>
	/// Fades the shared source to zero, then OffDaSound stops it and puts the volume back so the
	/// next start is not silent.
	/// </summary>
	public void StopMusic() {
		if (audio.isPlaying) {
			iTween.AudioTo(gameObject,iTween.Hash( "volume", 0,"oncomplete","OffDaSound"));
		}
	}
	
	private void OffDaSound()
	{
		audio.Stop();
		audio.volume = Settings.GetVal<float>("MusicVolume");
	}
	
	public void PlayHitSound(int pieceType) {
		if (Settings.SoundsEnabled) {
			AudioClip clip;
			clip = dic["hitAudioClip"];
			if (clip == null) {
				Debug.LogError("Clip is null: ");
			}
			audio.PlayOneShot(clip);
		}
	}
	
	public void PlayAudio(string clipName) {
		if (Settings.SoundsEnabled) {
			AudioClip clip = dic[clipName];
			if (clip == null) {
				Debug.LogError("Clip is null: " + clipName);
			}
			audio.PlayOneShot(clip);
		}
	}
	
	public void PlayAudio(string clipName, float delay) {
		if (Settings.SoundsEnabled) {
			AudioClip clip = dic[clipName];
			if (clip == null) {
				Debug.LogError("Clip is null: " + clipName);
			}
			// A separate source plays the delayed clip without touching the music clip on the
			// shared source. The delay is given in samples at 44100 per second, so 0.5 s becomes
			// 22050, and the source is removed once the delay plus the clip length has passed.
			AudioSource source = gameObject.AddComponent<AudioSource>();
			source.clip = clip;
			ulong delayInSamples = (ulong)(delay * 44100f);
			source.Play(delayInSamples);
			Destroy(source, delay + clip.length);
		}
	}
}
