/*
 * Plays a story as a timed queue of lines. Start copies timeLine into a queue, and the
 * StartDialogue coroutine dequeues each line, sets its animation on track 0 of mainSkAnimation,
 * plays its sound and waits its seconds. Skip, StartNextDialogue and touching a child SpriteTouch
 * cut the current wait. SkipAll ends the story at once. The finished flag makes sure that
 * OnStoryEnd is raised once per run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SoundTimeLinePlayer;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// A story: its timeline of lines (animation, sound, seconds) plays on mainSkAnimation one line
/// after another, and OnStoryEnd is raised after the last one.
/// </summary>
public class LevelStoryBase : MonoBehaviour
{
    public SkeletonAnimation mainSkAnimation;
    public List<TimeLineData> timeLine = new List<TimeLineData>();

    /// <summary>Raised with the role and the animation of each line as it starts.</summary>
    public event Action<string, string> OnPlayAnimationCallBack;
    public event Action OnStoryEnd;

    private Queue<TimeLineData> dialogues = new Queue<TimeLineData>();
    private bool nextLine;
    private bool finished;

    protected virtual void Awake()
    {
        // The true argument includes inactive children. The foreach variable is captured fresh on
        // each pass, so each listener skips with its own touch.
        foreach (var touch in GetComponentsInChildren<SpriteTouch>(true))
        {
            touch.onDown.AddListener(() => OnInteraction(touch));
        }
    }

    protected virtual void Start()
    {
        ReadData();
    }

    public virtual void StartStory()
    {
        // Clears both flags so that a finished or skipped story can play again. It does not start
        // StartDialogue.
        finished = false;
        nextLine = false;
    }

    protected virtual void ReadData()
    {
        // Lines are used up by Dequeue. A second StartDialogue without a new ReadData therefore
        // finds the queue empty and finishes at once.
        dialogues = new Queue<TimeLineData>(timeLine);
    }

    protected virtual void OnInteraction(SpriteTouch touch)
    {
        Skip();
    }

    protected virtual IEnumerator StartDialogue()
    {
        while (dialogues.Count > 0 && !finished)
        {
            TimeLineData data = dialogues.Dequeue();
            CheckRoleAnimation(data);
            if (!string.IsNullOrEmpty(data.sound))
            {
                AudioManager.Instance.PlaySoundEffect(data.sound);
            }
            // A Skip made before this line began is cleared here, so it cannot cut the new line
            // short.
            nextLine = false;
            // The wait counts frame time. For example, a 2-second line at 60 frames a second waits
            // about 120 frames unless Skip or SkipAll comes first.
            for (float time = 0; time < data.seconds && !nextLine && !finished; time += Time.deltaTime)
            {
                yield return null;
            }
        }
        // After SkipAll, finished is already true, so the loop ends without raising OnStoryEnd a
        // second time.
        if (!finished)
        {
            OnStoryFinish();
        }
    }

    protected virtual void CheckRoleAnimation(TimeLineData data)
    {
        mainSkAnimation.timeScale = 1;
        mainSkAnimation.state.SetAnimation(0, data.animation, false);
        // The skeleton object's name is passed as the role.
        if (OnPlayAnimationCallBack != null) OnPlayAnimationCallBack(mainSkAnimation.name, data.animation);
    }

    public void StartNextDialogue()
    {
        Skip();
    }

    /// <summary>Moves on to the next line.</summary>
    public virtual void Skip()
    {
        nextLine = true;
    }

    /// <summary>Ends the story at once.</summary>
    public virtual void SkipAll()
    {
        if (!finished)
        {
            OnStoryFinish();
        }
    }

    protected virtual void OnStoryFinish()
    {
        finished = true;
        if (OnStoryEnd != null) OnStoryEnd();
    }

    protected IEnumerator DelayCall(float delay, Action callBack)
    {
        yield return new WaitForSeconds(delay);
        callBack();
    }
}
