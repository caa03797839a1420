/*
 * Drives level audio through coroutines: a music playlist with slow fade-outs, a looping ambient
 * playlist, a rain layer that fades in and out, a mid-report track that ducks the music, and a
 * low-pass sweep on a mixer parameter. Awake registers the component in Global.track, and every
 * track list and volume is read from Global.levelTracks. Rain and the mid-report are each ended by
 * clearing a bool that their running coroutine polls every frame.
 */
using UnityEngine;
using System.Collections;

public class Track : MonoBehaviour {

	public UnityEngine.Audio.AudioMixer masterMixer;
	
	public AudioSource speaker;
	public AudioSource ambientSpeaker;
	public AudioSource rainSpeaker;
	public AudioSource midReportSpeaker;
	
	public AudioSource enemyTrackSpeaker;
	
	private bool raining;
	
	public float[] cameraRelativeZoomVolume;
	
	IEnumerator currentMusicPlayer;
	
	void Awake () {
		Global.track = this;
	}
	
	public void StartMusic () {
		currentMusicPlayer = MusicPlayer();
		StartCoroutine(currentMusicPlayer);
		StartCoroutine("AmbientPlayerCo");
		// Rain stays silent until RainSoundCo fades it in.
		rainSpeaker.volume = 0f;
	}

	public void StartRainSound () {
		// Without this check the random index into an empty rainTrack array would throw.
		if (Global.levelTracks.rainTrack.Length > 0) {
			StartCoroutine("RainSoundCo");
		}
	}
	
	public void EndRainSound () {
		raining = false;
	}
	
	public IEnumerator RainSoundCo () {
		raining = true;
		yield return null;
		
		if (rainSpeaker.isPlaying) {
			rainSpeaker.Stop();
		}
		
		rainSpeaker.clip = Global.levelTracks.rainTrack[Random.Range(0, Global.levelTracks.rainTrack.Length)];
		rainSpeaker.Play();
		
		//Play loop
		for (float i = 0f; i < 1f; i += Time.deltaTime) {
			// The volume rises over about one second of game time to rainVolume, e.g. 0.5 at
			// rainVolume 0.5.
			rainSpeaker.volume = i*Global.levelTracks.rainVolume;
			yield return null;
		}
		
		rainSpeaker.volume = (1f)*Global.levelTracks.rainVolume;
		
		//wait till raining stop
		while (raining) {
			// Waits until EndRainSound clears the flag.
			yield return null;
			yield return null;
		}
		
		//fade out
		for (float i = 1f; i > 0f; i -= Time.deltaTime) {
			rainSpeaker.volume = i*Global.levelTracks.rainVolume;
			yield return null;
		}
		
		rainSpeaker.volume = 0f;
		rainSpeaker.Stop();
	}
	
	public void SetAmbientLevel (int _zoomedLevel) {
		// The zoom level is used directly as an index, so it must lie within
		// cameraRelativeZoomVolume.
		ambientSpeaker.volume = cameraRelativeZoomVolume[_zoomedLevel];
	}
		
	public IEnumerator AmbientPlayerCo () {
		yield return null;
		
		if (Global.levelTracks.ambientTracks.Length > 0) {
			//start volume
			if (!Global.levelTracks.fixedVolume) {
				// Starts at zoom level 2, so cameraRelativeZoomVolume needs at least three
				// entries.
				SetAmbientLevel(2);
			} else if (Global.levelTracks.fixedVolume) {
				ambientSpeaker.volume = Global.levelTracks.volume;
			}
			
			while (true) {
				//assign track
				for (int i = 0; i < Global.levelTracks.ambientTracks.Length; i++) {
					//Play Track
					ambientSpeaker.clip = Global.levelTracks.ambientTracks[i];
					ambientSpeaker.Play();
					
					//wait until track ending
					yield return new WaitForSecondsRealtime(Global.levelTracks.ambientTracks[i].length);
					// After the clip's length in real time, this also waits out any remaining
					// playback before the next clip starts.
					while (ambientSpeaker.isPlaying) {
						yield return null;
					}

				}
				
			}
			
		}
	}
	
	public IEnumerator MusicPlayer () {
		yield return null;
		int play = 0;
		
		while (true) {
			speaker.clip = Global.levelTracks.tracks[play];
			
			speaker.volume = 1f;
			yield return null;
			speaker.Play();
			
			// The fade begins one real-time second before the clip ends.
			yield return new WaitForSecondsRealtime(Global.levelTracks.tracks[play].length-1f);
		
				yield return null;
			// The volume drops 0.2 per second of game time, so the fade lasts about five seconds.
			for (float i = 1f; i > 0f; i -= Time.deltaTime*0.2f) {
				speaker.volume = i;
				yield return null;
			}
				speaker.volume = 0f;
			yield return null;
			play += 1;
			// Wraps back to the first track after the last.
			if (play == Global.levelTracks.tracks.Length) {	play = 0; }
		}
	}
	
	private void SetLowPass (float _level) {
		masterMixer.SetFloat("PanelLowPass", _level);
	}
	
	IEnumerator LowPassCo;
	public void LowPass (bool _enable) {
		
		// Stops any sweep in progress so two coroutines never drive the parameter at once.
		if (LowPassCo != null) { StopCoroutine(LowPassCo); }
		
		if (_enable) { LowPassCo = ApplyLowPass(); }
		else if (!_enable) { LowPassCo = RemoveLowPass(); }
		
		StartCoroutine(LowPassCo);
	}
	
	public IEnumerator RemoveLowPass () {
		float startingVal = 0f;
		
		masterMixer.GetFloat("PanelLowPass", out startingVal);
		
		// Rises 40000 per second of game time, so a sweep from 350 to 22000 takes about 0.54
		// seconds.
		for (float i = startingVal; i < 22000f; i += Time.deltaTime*40000f) {
			SetLowPass(i);
			yield return null;
		}
		
		SetLowPass(22000f);
	}
	
	public IEnumerator ApplyLowPass () {
		float startingVal = 0f;
		
		masterMixer.GetFloat("PanelLowPass", out startingVal);
		
		for (float i = startingVal; i > 350f; i -= Time.deltaTime*40000f) {
			
			SetLowPass(i);
			yield return null;
		}
		SetLowPass(350f);
	}
	
	
	//MID MONTH REPORT
	
	public void PlayMidReport () {
		playMidReportTrack = true;
		StartCoroutine(MidReportCo());
	}
	
	public void StopMidReport () {
		playMidReportTrack = false;
	}
	
	bool playMidReportTrack;
	
	public IEnumerator MidReportCo () {
		float vol = speaker.volume;
		// Unscaled time keeps the fade moving regardless of Time.timeScale; fading from vol takes
		// vol seconds.
		for (float i = vol; i > 0f; i -= Time.unscaledDeltaTime) {
			speaker.volume = i;
			yield return null;
		}
		speaker.volume = 0f;
		
		yield return new WaitForSecondsRealtime(1f);
		
		
		// The report track plays at the music's previous volume.
		midReportSpeaker.volume = vol;
		midReportSpeaker.Play();
		
		while (playMidReportTrack) {
			yield return null;
		}
		
		for (float i = vol; i > 0f; i -= Time.unscaledDeltaTime) {
			midReportSpeaker.volume = i;
			yield return null;
		}
		midReportSpeaker.volume = 0f;
		yield return null;
		
		midReportSpeaker.Stop();
		
		yield return new WaitForSecondsRealtime(1f);
		
		// Fades the music back to the volume it had before the report.
		for (float i = 0f; i < vol; i += Time.unscaledDeltaTime) {
			speaker.volume = i;
			yield return null;
		}
		
		speaker.volume = vol;
	}
}
