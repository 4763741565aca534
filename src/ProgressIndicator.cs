/*
 * Shows one fill bar for many keyed progresses, driven by Messenger events. Show puts a key on the
 * bar, SetProgress stores the progress of any key, Hide scales the bar to zero and Clear forgets a
 * key. Progress is kept for every key, but the bar follows only the key that was shown last.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The interface's progress bar for rubbing tools. It keeps one progress a key (tool name plus
/// target name) and listens to the event_*_progress_indicator* messages.
/// </summary>
public class ProgressIndicator : MonoBehaviour
{
    public Image bar;

    private readonly Dictionary<string, float> progresses = new Dictionary<string, float>();
    private string currentKey;
    private Action<string> show, clear;
    private Action<string, float> setProgress;
    private Action hide;

    private void Awake()
    {
        // Scale zero keeps the bar hidden until the first Show.
        transform.localScale = Vector3.zero;
        Messenger.AddListener("event_show_progress_indicator", show = Show);
        // The listener is an Action<string, float>, so a dispatch must pass exactly a string and a
        // float. An int or double progress reaches nothing.
        Messenger.AddListener("event_set_progress_indicator_progress", setProgress = SetProgress);
        Messenger.AddListener("event_hide_progress_indicator", hide = Hide);
        Messenger.AddListener("event_clear_progress_indicator_progress", clear = Clear);
    }

    private void OnDestroy()
    {
        Messenger.RemoveListener("event_show_progress_indicator", show);
        Messenger.RemoveListener("event_set_progress_indicator_progress", setProgress);
        Messenger.RemoveListener("event_hide_progress_indicator", hide);
        Messenger.RemoveListener("event_clear_progress_indicator_progress", clear);
    }

    private void Show(string key)
    {
        currentKey = key;
        transform.localScale = Vector3.one;
        // Showing a key again resumes its stored progress, and a new key starts at 0. For example,
        // a key set to 0.4 while another key was shown fills 0.4 when it is shown.
        bar.fillAmount = progresses.TryGetValue(key, out float progress) ? progress : 0f;
    }

    private void SetProgress(string key, float progress)
    {
        progresses[key] = progress;
        if (key == currentKey) bar.fillAmount = progress;
    }

    private void Hide()
    {
        // currentKey is kept, so SetProgress for that key still changes the hidden bar.
        transform.localScale = Vector3.zero;
    }

    private void Clear(string key)
    {
        progresses.Remove(key);
        if (key == currentKey) bar.fillAmount = 0f;
    }
}
