using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bone2D;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Base of each level's play view: the main armature, the container that the zooms move, the
/// background, and the bookkeeping of the level's tools from preloading to the end of the game.
/// </summary>
public class BaseGameViewController : MonoBehaviour
{
    public Armature mainArmature;
    public Transform container;
    public Transform bg;

    [Space]
    public BaseGameUIController baseUIController;
    /// <summary>Each tool of the first bar by its name.</summary>
    public Dictionary<string, GameObject> allToolsDic = new Dictionary<string, GameObject>();
    public bool isPreloaded;

    public event Action OnPreloaded;

    protected virtual void Start()
    {
        baseUIController = GamePageManager.gamePageInstance.baseGameUIController;
        foreach (var tool in baseUIController.FirstBar.GetComponentsInChildren<UIToolCompleteCheck>(true))
        {
            allToolsDic[tool.name] = tool.gameObject;
        }
    }

    protected virtual void OnDestroy()
    {
        if (container != null) container.DOKill();
        if (bg != null) bg.DOKill();
    }

    public void StartPreLoad()
    {
        StartCoroutine(PreLoad());
    }

    private IEnumerator PreLoad()
    {
        // One frame lets the view and its stories run Start before anything uses them.
        yield return null;
        PreLoadComplete();
    }

    protected virtual void PreLoadComplete()
    {
        isPreloaded = true;
        if (OnPreloaded != null) OnPreloaded();
    }

    /// <summary>Fades the music in, or switches to it at once.</summary>
    public void PlayBgMusicGently(string path, bool immediately = false)
    {
        AudioSource music = AudioManager.Instance.PlayMusic(path, immediately ? 1f : 0f, true, true);
        if (!immediately)
        {
            DOTween.To(() => music.volume, v => music.volume = v, 1f, 1f);
        }
    }

    /// <summary>The left block layer covers the first bar, so no other tool can be taken meanwhile.</summary>
    public void ShowLeftBlockLayer(bool show = true)
    {
        baseUIController.LeftBlockLayer.SetActive(show);
    }

    /// <summary>
    /// Marks the tool complete; enableNext lets the next tool of the bar be used, and checkAllDone
    /// ends the tools once every one is complete.
    /// </summary>
    protected void SetToolDone(string toolName, bool isComplete, bool enableNext, float delay = 0f, bool checkAllDone = false)
    {
        if (delay > 0)
        {
            StartCoroutine(DelayCallBack(delay, () => SetToolDone(toolName, isComplete, enableNext, 0f, checkAllDone)));
            return;
        }
        Transform tool = allToolsDic[toolName].transform;
        tool.GetComponent<UIToolCompleteCheck>().Complete = isComplete;
        if (enableNext && tool.GetSiblingIndex() + 1 < tool.parent.childCount)
        {
            tool.parent.GetChild(tool.GetSiblingIndex() + 1).GetComponent<UIToolCompleteCheck>().SetTouchEnable(true);
        }
        if (checkAllDone && allToolsDic.Values.All(t => t.GetComponent<UIToolCompleteCheck>().Complete))
        {
            OnAllToolsDone();
        }
    }

    protected virtual void OnAllToolsDone()
    {
        OnGameDone();
    }

    protected virtual void OnGameDone()
    {
        int level = GamePageManager.gamePageInstance.currentLevelIndex;
        Data.GameData.SetLevelDone(level);
        Debug.Log($"level {level} done");
    }

    protected IEnumerator DelayCallBack(float delay, Action callBack)
    {
        yield return new WaitForSeconds(delay);
        callBack();
    }
}
