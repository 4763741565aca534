using System;

/// <summary>
/// The popup after a fall: replay, or watch a video, which calls the video callback only
/// when the video was rewarded.
/// </summary>
public class GameReplayPopUpController : BasePopUp
{
    /// <summary>Raised with true for replay.</summary>
    public event Action<bool> btnCallBack;

    private string videoId;
    private Action videoUnlockCallback;

    public void SetVideoUnlockCallback(string id, Action callBack)
    {
        videoId = id;
        videoUnlockCallback = callBack;
    }

    public void OnReplayBtnTouch()
    {
        if (btnCallBack != null) btnCallBack(true);
        Close();
    }

    public void OnVideoBtnTouch()
    {
        Ads.RewardedVideo.Show(videoId, rewarded =>
        {
            if (!rewarded) return;
            videoUnlockCallback();
            Close();
        });
    }
}
