using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the popups: made from the prefab registered as PopUps/NAME under the interface, set up
/// in Start, and ended by Close.
/// </summary>
public abstract class BasePopUp : MonoBehaviour
{
    /// <summary>When set, Start waits until this view has preloaded.</summary>
    protected BaseGameViewController checkViewLoaded;
    /// <summary>Cleared while the popup grows open; OnShow waits until it has opened.</summary>
    public bool isOpened = true;

    public static T Show<T>(string popupName) where T : BasePopUp
    {
        GameObject prefab = Resources.Load<GameObject>("PopUps/" + popupName);
        Transform canvas = GamePageManager.gamePageInstance.baseGameUIController.transform;
        return Instantiate(prefab, canvas).GetComponent<T>();
    }

    protected virtual IEnumerator Start()
    {
        while (checkViewLoaded != null && !checkViewLoaded.isPreloaded)
        {
            yield return null;
        }
        foreach (var tool in GetComponentsInChildren<CollisionTriggerTool>(true))
        {
            tool.SetUp(transform);
        }
        if (Billing.Store.IsBought(GamePageManager.ContentsProduct))
        {
            OnUnlockContents();
        }
        OnStart();
        while (!isOpened)
        {
            yield return null;
        }
        OnShow();
    }

    protected virtual void OnUnlockContents()
    {
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnShow()
    {
    }

    protected virtual void OnClose()
    {
    }

    public void Close()
    {
        OnClose();
        Destroy(gameObject);
    }

    protected IEnumerator DelayCallFunc(float delay, Action callBack)
    {
        yield return new WaitForSeconds(delay);
        callBack();
    }
}
