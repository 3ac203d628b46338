/*
 * Plays the configured clip through NGUI on click, only while this component is enabled, any
 * UIButton on the object is enabled, and the saved Sfx setting is on.
 */
using UnityEngine;

public class PlaySoundBRINENEX : MonoBehaviour
{
	public AudioClip audioClip;
	[Range(0f, 1f)]
	public float volume = 1f;
	[Range(0f, 2f)]
	public float pitch = 1f;

	bool canPlay
	{
		get
		{
			if (!enabled) return false;
			UIButton btn = GetComponent<UIButton>();
			return (btn == null || btn.isEnabled);
		}
	}

	public void OnClick ()
	{
		if (canPlay) PlaySound();
	}

	public void PlaySound()
	{
        if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Sfx) {
            NGUITools.PlaySound(audioClip, volume, pitch);
        }
	}
}
