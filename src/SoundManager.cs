/*
 * Plays background music and one-shot sound effects, both gated by the Music and Sfx flags in the
 * saved data. Start begins music, and Update watches the Music flag every frame, starting or
 * stopping playback when it changes. Effects pick a random clip from the array that matches the
 * requested sound type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviourSingleton<SoundManager>
{
    public AudioListener audio;
    public List<AudioClip> clip;
    public AudioSource music;
    /// <summary>
    /// Mirrors the last Music setting seen, so Update reacts only when the saved value changes.
    /// </summary>
    private bool isMusic;
    [Range(0f, 1f)]
    public float volume = 1f;
    [Range(0f, 2f)]
    public float pitch = 1f;
    public AudioClip[] assemblyPart;
    public AudioClip[] lakier;
    public AudioClip[] szpachla;
    public AudioClip[] fineEngine;
    public AudioClip[] brokenEngine;

    private void Start()
    {
        this.PlayMusic();

    }

    /// <summary>
    /// Does nothing when music is off in the saved data; otherwise it sets isMusic so Update does
    /// not trigger a second start.
    /// </summary>
    public void PlayMusic(int randId = 0)
    {
        if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Music)
        {
            this.isMusic = true;
            // Random.Range with int arguments excludes the upper bound, so any index from 0 to
            // Count-1 can be picked.
            int ind = UnityEngine.Random.Range(0, this.clip.Count);
            this.music.clip = this.clip[ind];
            // Playback starts silent; the VolumeChange component added next is started with the
            // arguments true and 0.2.
            this.music.volume = 0f;
            this.music.Play();
            // Each call adds another VolumeChange component to the music source's GameObject.
            VolumeChange vol_control = this.music.transform.gameObject.AddComponent<VolumeChange>();
            vol_control.Lunch(true, 0.2f);
        }
    }


    private void Update()
    {
        if (this.isMusic != MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Music)
        {
            this.isMusic = MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Music;
            if (this.isMusic)
            {
                this.PlayMusic(0);
            }
            else
            {
                // Turning music off stops the source; turning it on calls PlayMusic, which picks a
                // fresh random clip.
                this.music.Stop();
            }
        }
    }
    public void PlaySound(SoundTypeBrinenex sound)
    {
        // All effects are skipped while Sfx is off; a sound type not listed in the switch plays
        // nothing.
        if (MonoBehaviourSingleton<PersistenceData>.Instance.SaveData.Sfx)
        {
            switch (sound)
            {
                case SoundTypeBrinenex.Assembly:
                    NGUITools.PlaySound(assemblyPart[UnityEngine.Random.Range(0, assemblyPart.Length)], volume, this.pitch);
                    break;
                case SoundTypeBrinenex.Lakier:
                    NGUITools.PlaySound(lakier[UnityEngine.Random.Range(0, lakier.Length)], volume, this.pitch);
                    break;
                case SoundTypeBrinenex.Szpachla:
                    NGUITools.PlaySound(szpachla[UnityEngine.Random.Range(0, szpachla.Length)], volume, this.pitch);
                    break;
                case SoundTypeBrinenex.FineEngine:
                    NGUITools.PlaySound(fineEngine[UnityEngine.Random.Range(0, fineEngine.Length)], volume, this.pitch);
                    break;
                case SoundTypeBrinenex.BrokenEngine:
                    NGUITools.PlaySound(brokenEngine[UnityEngine.Random.Range(0, brokenEngine.Length)], volume, this.pitch);
                    break;
            }
        }
    }
}
