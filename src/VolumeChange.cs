/*
 * Fades this object's AudioSource from its current volume to upVol, or to zero and then stops it,
 * over about one second. It then removes this component. Lunch must run before the first Update.
 */
using UnityEngine;

public class VolumeChange : MonoBehaviour
{

	private AudioSource myAudio;
	private float cnt, from, to;
	private bool up;

	public void Lunch(bool upV, float upVol)
	{
		myAudio = GetComponent<AudioSource> ();
		from = myAudio.volume;
		cnt = 0;
		up = upV;
		if (up) {
			to = upVol;
		} else {
			to = 0;
		}
	}

	void Update()
	{
		cnt += Time.deltaTime;
		// Mathf.Lerp clamps cnt to 1, so the fade lasts about one second whatever the volume gap.
		myAudio.volume = Mathf.Lerp (from, to, cnt);
		if (Mathf.Abs (myAudio.volume - to) < 0.005f) {
			myAudio.volume = to;
			if (!up) {
				myAudio.Stop ();
			}
			Destroy (this);

		}
		
	}

}
