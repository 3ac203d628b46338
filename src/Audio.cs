using UnityEngine;

/// <summary>
/// One-shot interface sounds. The clip of each SoundType is the resource Sounds/&lt;name&gt;, e.g.
/// Sounds/Tap; nothing plays while sound effects are off.
/// </summary>
public static class Audio
{
    public static void PlayOneTime(SoundType sound)
    {
        if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Sfx)
        {
            NGUITools.PlaySound(Resources.Load<AudioClip>("Sounds/" + sound), 1f, 1f);
        }
    }
}
