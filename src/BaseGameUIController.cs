using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Base of each level's interface: the first bar of tools, the second bar of choices, the book
/// button, the hand tips and the block layers.
/// </summary>
public class BaseGameUIController : MonoBehaviour
{
    public Transform FirstBar;
    public Transform SecondBar;
    public Transform BookBtn;
    public GameObject LeftBlockLayer;
    public RectTransform HandClickTip;
    public RectTransform HandTip;

    protected virtual void Awake()
    {
        FirstBar = transform.Find("FirstBar");
        SecondBar = transform.Find("SecondBar");
        BookBtn = transform.Find("BookBtn");
        LeftBlockLayer = transform.Find("LeftBlockLayer").gameObject;
        HandClickTip = (RectTransform)transform.Find("HandClickTip");
        HandTip = (RectTransform)transform.Find("HandTip");
    }

    /// <summary>
    /// The first bar and the book button stay hidden until ShowUI; the tools find their targets in
    /// the view's container.
    /// </summary>
    protected virtual void Start()
    {
        FirstBar.localScale = Vector3.zero;
        BookBtn.localScale = Vector3.zero;
        SetUpAllCollisionTriggerTools(GamePageManager.gamePageInstance.baseGameViewController.container);
    }

    public void SetUpAllCollisionTriggerTools(Transform root)
    {
        foreach (var tool in GetComponentsInChildren<CollisionTriggerTool>(true))
        {
            tool.SetUp(root);
        }
    }

    /// <summary>Shows the first bar and the book button, and lets the bar's first tool be used.</summary>
    public IEnumerator ShowUI(float delay)
    {
        yield return new WaitForSeconds(delay);
        FirstBar.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
        BookBtn.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
        var firstTool = FirstBar.GetComponentInChildren<UIToolCompleteCheck>(true);
        if (firstTool != null)
        {
            firstTool.SetTouchEnable(true);
        }
    }

    public void HideFirstBar()
    {
        FirstBar.DOScale(0f, 0.3f).SetEase(Ease.InBack);
    }

    public void HideBookBtn(System.Action callBack = null)
    {
        BookBtn.DOScale(0f, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            if (callBack != null) callBack();
        });
    }

    /// <summary>Shows one page of choices; each page's confirm button hides the bar again.</summary>
    public void ShowSecondBar(int page)
    {
        for (int i = 0; i < SecondBar.childCount; i++)
        {
            SecondBar.GetChild(i).gameObject.SetActive(i == page);
        }
        SecondBar.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
    }

    public void HideSecondBar()
    {
        SecondBar.DOScale(0f, 0.3f).SetEase(Ease.InBack);
    }

    public void ShowHandClickTip(Vector3 position)
    {
        HandClickTip.position = position;
        HandClickTip.gameObject.SetActive(true);
    }

    public void HideHandClickTip()
    {
        HandClickTip.gameObject.SetActive(false);
    }

    /// <summary>The hand slides from startPos to endPos six times, then hides.</summary>
    public void ShowHandTip(Vector3 startPos, Vector3 endPos, float during = 0.7f)
    {
        HandTip.DOKill();
        HandTip.position = startPos;
        HandTip.gameObject.SetActive(true);
        HandTip.DOMove(endPos, during).SetLoops(6).OnComplete(() =>
        {
            HandTip.gameObject.SetActive(false);
        });
    }

    public void HideHandTip()
    {
        HandTip.DOKill();
        HandTip.gameObject.SetActive(false);
    }

    /// <summary>Opens a popup that grows out of the tool that asked for it.</summary>
    public T ShowSecondPopup<T>(string popupName, Transform from) where T : BasePopUp
    {
        T popup = BasePopUp.Show<T>(popupName);
        popup.transform.position = from.position;
        popup.transform.localScale = Vector3.zero;
        popup.isOpened = false;
        popup.transform.DOLocalMove(Vector3.zero, 0.3f);
        popup.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack).OnComplete(() => popup.isOpened = true);
        return popup;
    }

    public void UnlockToolsAndDecoras()
    {
        HideLocks(FirstBar);
        HideLocks(SecondBar);
    }

    public void UnlockLevels()
    {
        HideLocks(BookBtn);
    }

    private void HideLocks(Transform root)
    {
        foreach (var item in root.GetComponentsInChildren<Transform>(true))
        {
            if (item.name == "Lock") item.gameObject.SetActive(false);
        }
    }
}
