/*
 * Keeps one AudioSource per resource path on this object, made on first use, so sound effects and
 * music share the same cache. Delayed effects and music both get their source from GetSource, and
 * bgMusic marks which cached source counts as background music.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound effects and music by their resource path, one audio source a path.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager instance;

    public static AudioManager Instance
    {
        get
        {
            // Unity's overloaded bool test treats a destroyed manager as missing, so a new object
            // is made after the old one is gone.
            if (!instance) instance = new GameObject("AudioManager").AddComponent<AudioManager>();
            return instance;
        }
    }

    private readonly Dictionary<string, AudioSource> sources = new Dictionary<string, AudioSource>();
    private AudioSource bgMusic;

    public void PlaySoundEffect(string path, float volume = 1f, float delay = 0f)
    {
        StartCoroutine(PlaySoundLater(path, volume, delay));
    }

    private IEnumerator PlaySoundLater(string path, float volume, float delay)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        AudioSource source = GetSource(path);
        // PlayOneShot lets repeats of one effect overlap instead of cutting each other off.
        source.PlayOneShot(source.clip, volume);
    }

    /// <summary>
    /// A background music replaces the one playing; other music plays beside it. Music already
    /// playing goes on.
    /// </summary>
    public AudioSource PlayMusic(string path, float volume = 1f, bool loop = true, bool isBgMusic = true)
    {
        AudioSource source = GetSource(path);
        if (isBgMusic)
        {
            // Asking again for the current background path keeps it going.
            if (bgMusic != null && bgMusic != source) bgMusic.Stop();
            bgMusic = source;
        }
        // A source already playing keeps its volume and loop, so a repeated call neither restarts
        // nor changes it.
        if (!source.isPlaying)
        {
            source.volume = volume;
            source.loop = loop;
            source.Play();
        }
        return source;
    }

    public void StopMusicByPath(string path)
    {
        if (sources.TryGetValue(path, out AudioSource source)) source.Stop();
    }

    private AudioSource GetSource(string path)
    {
        if (!sources.TryGetValue(path, out AudioSource source))
        {
            source = gameObject.AddComponent<AudioSource>();
            // The clip loads once per path; later calls reuse this source.
            source.clip = Resources.Load<AudioClip>(path);
            sources[path] = source;
        }
        return source;
    }
}
