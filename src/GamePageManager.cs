using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of each level's entry point. It holds the level's UI and view controllers, starts the level
/// a frame after loading, and plays the particles and sounds that every level shares.
/// </summary>
public abstract class GamePageManager : MonoBehaviour
{
    /// <summary>Billing products that unlock every level's contents and the levels.</summary>
    public const string ContentsProduct = "unlock_contents";
    public const string LevelsProduct = "unlock_levels";

    public static GamePageManager gamePageInstance;

    public BaseGameUIController baseGameUIController;
    public BaseGameViewController baseGameViewController;
    public ParticleSystem quanpingsmallParticle;
    public ParticleSystem quanpingBigParticle;
    /// <summary>The sounds PlayRandomSoundImmediately picks from.</summary>
    public string[] randomSounds = new string[0];

    public int currentLevelIndex;

    protected virtual void Awake()
    {
        gamePageInstance = this;
        currentLevelIndex = GetLevelIndex();
        Init();
        // The loading screen goes one frame later, once every object of the scene has woken.
        StartCoroutine(RemoveLoading());
    }

    private IEnumerator RemoveLoading()
    {
        yield return null;
        OnLoadingRemoved();
    }

    protected virtual void Init()
    {
    }

    /// <summary>The level number is the last character of the level's namespace: "Level4" gives 4.</summary>
    protected virtual int GetLevelIndex()
    {
        string levelName = GetType().Namespace;
        return int.Parse(levelName.Substring(levelName.Length - 1, 1));
    }

    protected virtual void OnLoadingRemoved()
    {
        if (Billing.Store.IsBought(ContentsProduct))
        {
            OnUnlockContents();
        }
        if (Billing.Store.IsBought(LevelsProduct))
        {
            OnUnlockLevels();
        }
    }

    protected virtual void OnUnlockContents()
    {
        baseGameUIController.UnlockToolsAndDecoras();
    }

    protected virtual void OnUnlockLevels()
    {
        baseGameUIController.UnlockLevels();
    }

    /// <summary>
    /// Shows the level's lock screen, lets it open, then calls done.
    /// </summary>
    public void ShowSceneLock(string levelName, Action done)
    {
        Transform sceneLock = baseGameUIController.transform.Find("SceneLock");
        sceneLock.GetComponent<Image>().sprite = Resources.Load<Sprite>("SceneLock/" + levelName);
        sceneLock.localScale = Vector3.one;
        sceneLock.gameObject.SetActive(true);
        sceneLock.DOScale(0, 0.5f).SetDelay(0.5f).SetEase(Ease.InBack).OnComplete(() =>
        {
            sceneLock.gameObject.SetActive(false);
            done();
        });
    }

    public void PlayRandomSoundImmediately()
    {
        AudioManager.Instance.PlaySoundEffect(randomSounds[UnityEngine.Random.Range(0, randomSounds.Length)]);
    }

    public void PlayQuanpingsmallParticleAt(Vector3 position, bool playSound = false)
    {
        PlayParticleAt(quanpingsmallParticle, position, playSound);
    }

    public void PlayQuanpingBigParticleAt(Vector3 position, bool playSound = false)
    {
        PlayParticleAt(quanpingBigParticle, position, playSound);
    }

    private void PlayParticleAt(ParticleSystem particle, Vector3 position, bool playSound)
    {
        particle.transform.position = position;
        particle.Play();
        if (playSound)
        {
            AudioManager.Instance.PlaySoundEffect("UI/shiny");
        }
    }
}
