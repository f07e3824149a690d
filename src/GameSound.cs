/*
 * Plays the game's sound effects through this object's AudioSource, choosing the clip by Sound
 * value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(AudioSource))]
public class GameSound : MonoBehaviour
{

    [SerializeField]
    private AudioClip _onVictory = null;
    [SerializeField]
    private AudioClip _onDefeat = null;
    [SerializeField]
    private AudioClip _onShoot = null;
    [SerializeField]
    private AudioClip _onDestroy = null;

    public enum Sound
    {
        NONE,
        VICTORY,
        DEFEAT,
        SHOOT,
        DESTROY
    }

    private Dictionary<Sound, AudioClip> _sounds;


    private void Awake()
    {
        // Built in Awake, so GetClip and Play work only afterwards; NONE has no entry and looking
        // it up throws KeyNotFoundException.
        _sounds = new Dictionary<Sound, AudioClip>
        {
            {Sound.VICTORY, _onVictory},
            {Sound.DEFEAT, _onDefeat},
            {Sound.SHOOT, _onShoot},
            {Sound.DESTROY, _onDestroy}
        };
    }

    public AudioClip GetClip(Sound sound)
    {
        return _sounds[sound];
    }

    public void Play(Sound sound)
    {
        // PlayOneShot lets effects overlap instead of cutting each other off.
        GetComponent<AudioSource>().PlayOneShot(_sounds[sound]);
    }
}
