// Stand-in for the SoundManager plug-in (not the real plug-in): keeps the current music, its time, the volumes and the pause state; nothing is heard.
using System;
using UnityEngine;

public static class SoundManager
{
    static AudioSource music;

    public static float musicVolume { get; private set; }
    public static float sfxVolume { get; private set; }
    public static bool paused { get; private set; }

    static SoundManager() { ResetState(); }

    public static void Play(AudioClip clip, bool loop = false, Action runOnEndFunction = null)
    {
        music = new AudioSource { clip = clip, loop = loop, volume = musicVolume };
    }

    // volume and pitch at float.MaxValue mean "the default".
    public static AudioSource PlaySFX(string clipName, bool looping = false, float delay = 0f, float volume = float.MaxValue, float pitch = float.MaxValue)
    {
        return new AudioSource
        {
            clip = new AudioClip { name = clipName },
            loop = looping,
            volume = volume == float.MaxValue ? sfxVolume : volume * sfxVolume,
            pitch = pitch == float.MaxValue ? 1f : pitch
        };
    }

    public static AudioSource GetCurrentAudioSource() { return music; }
    public static void StopMusic() { music = null; }
    public static void SetCrossDuration(float duration) { }
    public static void Pause() { paused = true; }
    public static void UnPause() { paused = false; }
    public static void SetVolumeMusic(float volume) { musicVolume = volume; if (music != null) music.volume = volume; }
    public static void SetVolumeSFX(float volume) { sfxVolume = volume; }

    // The music's time runs on while it is not paused.
    internal static void Step(float dt) { if (music != null && !paused) music.time += dt; }

    internal static void ResetState()
    {
        music = null; musicVolume = sfxVolume = 1f; paused = false;
    }
}
