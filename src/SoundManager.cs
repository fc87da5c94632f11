/*
 * Plays the button, cancel, card-put, card-break and alarm clips as one-shots through the
 * AudioSource on the same object. Volume is all or nothing: nSndVolum 0 mutes, and any other value
 * sets full volume. Awake publishes the instance as ME for other scripts.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {
	public static SoundManager ME;
	public AudioClip btnClip;
	public AudioClip cancelClip;
	public AudioClip cardputClip;
	public AudioClip cardBreakClip;
	public AudioClip alarmClip;

	void Awake () {
		ME = this;
	}

	void Start () {
		updateVolum ();
	}

	public void updateVolum () {
		// Volume is only read here and in Start, so a change to nSndVolum needs another call to
		// updateVolum.
		GetComponent<AudioSource> ().volume = PanelManager.Instance.nSndVolum == 0 ? 0.0f : 1.0f;
	}

	public void SND_PlayBtn () { GetComponent<AudioSource> ().PlayOneShot (btnClip); }
	public void SND_PlayCancel () { GetComponent<AudioSource> ().PlayOneShot (cancelClip); }
	public void SND_PlayCardput () { GetComponent<AudioSource> ().PlayOneShot (cardputClip); }
	public void SND_PlayCardBreak () { GetComponent<AudioSource> ().PlayOneShot (cardBreakClip); }
	public void SND_PlayAlarm () { GetComponent<AudioSource> ().PlayOneShot (alarmClip); }

}
