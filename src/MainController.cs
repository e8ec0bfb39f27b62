/*
 * Home screen. On Start it caps the frame rate, uploads friends if the user is logged in, plays
 * home music, wires the buttons, and makes sure a current character exists before showing its
 * sprite. After 0.4 s it shows the gift guide dialog when the guide step is 4. Button handlers
 * play the button's click animation first and open a dialog or scene in its callback; most also
 * log a user-behaviour event. The friend upload runs at start and again on every login success,
 * throttled to once per 5 minutes except after a fresh login. Back quits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainController : BaseController
{
    [SerializeField] private Image tsumImg;
    [SerializeField] private MButton playBtn;
    [SerializeField] private MButton settingBtn;
    [SerializeField] private MButton collectionBtn;
    [SerializeField] private MButton leaderBoardBtn;
    [SerializeField] private MButton giftBtn;

    private void Start()
    {
        Timer.Schedule(0.4f, () =>
        {
            // Advancing the step to 5 and flushing before the dialog is shown keeps it from
            // appearing on later visits.
            if (KVStorage.GetInt("Guide_step") == 4)
            {
                KVStorage.SetInt("Guide_step", 5);
                KVStorage.Flush();
                DialogUtil.ShowDialog("GuideGiftDialog");
            }
        }, this);

        Application.targetFrameRate = 60;

        SyncUsersFriends(false);
        SoundManager.PlayHomeMusic();
        GameEvents.UserLoginSuccess.AddListener(OnLoginSuccess);

        RegisterClickEvent();

        // With no current character, box 1 is opened and character 1 selected, so UpdateTsumImg
        // has a sprite to show.
        if (CharacterCollection.Instance.CurrentCharacter == null)
        {
            CharacterCollection.Instance.OpenBox(1);
            CharacterCollection.Instance.SetCurrentCharacter(1);
        }

        UpdateTsumImg();
    }

    private void RegisterClickEvent()
    {
        playBtn.onClick.AddListener(OnPlayClicked);
        settingBtn.onClick.AddListener(OnSettingClicked);
        collectionBtn.onClick.AddListener(OnCollectionClicked);
        leaderBoardBtn.onClick.AddListener(OnLeaderBoardClicked);
        giftBtn.onClick.AddListener(OnGiftClicked);
    }

    private void OnDestroy()
    {
        GameEvents.UserLoginSuccess.RemoveListener(OnLoginSuccess);
    }

    #region 按钮事件

    public void OnPlayClicked()
    {
        playBtn.PlayClickAnimation(() =>
        {
            // A step below 4 means the guide is unfinished, so Play goes to the guide game; the
            // listener is removed so a second tap won't start it again.
            if (KVStorage.GetInt("Guide_step") < 4)
            {
                SceneNavigator.GoToGuideGame();
                playBtn.onClick.RemoveListener(OnPlayClicked);
                
                UserBehavior.Instance.HomePlayTutorial();
            }
            else
            {
                DialogUtil.ShowDialog("PlayDialog");
                UserBehavior.Instance.HomePlay();
            }
        });
    }

    public void OnSettingClicked()
    {
        settingBtn.PlayClickAnimation(() =>
        {
            DialogUtil.ShowDialog("SettingDialog");
            UserBehavior.Instance.HomeSettings();
        });
    }

    public void OnLeaderBoardClicked()
    {
        leaderBoardBtn.PlayClickAnimation(() =>
        {
            DialogUtil.ShowDialog("FriendListDialog");
        });
        UserBehavior.Instance.HomeRanking();
    }

    public void OnGiftClicked()
    {
        giftBtn.PlayClickAnimation(GiftListDialog.ShowDialog);
        UserBehavior.Instance.MailBoxEntrance();
    }

    public void OnCollectionClicked()
    {
        collectionBtn.PlayClickAnimation(() =>
        {
            // UpdateTsumImg is handed to the collection dialog as its callback for refreshing the
            // home sprite.
            TsumCollectionDialog.ShowDialog(UpdateTsumImg);
        });
        UserBehavior.Instance.HomeCollection();
    }

    #endregion

    #region 头像展示

    private void UpdateTsumImg()
    {
        tsumImg.sprite = CharacterCollection.Instance.CurrentCharacter.TsumAssetData.sprite;
    }

    #endregion

    #region Facebook 好友相关

    private void SyncUsersFriends(bool isNewLogin)
    {
        if (LoginHelper.IsLoggedIn())
        {
            UploadFriends(isNewLogin, LoginHelper.GetLoginUserInfo());
        }
    }

    private void OnLoginSuccess(UserInfo userInfo)
    {
        SyncUsersFriends(true);
    }

    /// <summary>
    /// 上传FB好友
    /// </summary>
    private void UploadFriends(bool isNewLogin, UserInfo userInfo)
    {
        var testFriends = ApiUploadFriends.GetTestFriends(userInfo.ThirdPartyUserId);
        // With no friends, nothing is sent and the last-upload time is left untouched.
        if (testFriends == null || testFriends.Count == 0)
        {
            return;
        }

        //300秒=5分钟
        int uploadCooldown = 300;
        int lastUploadTime = PlayerPrefs.GetInt("user_upload_friends_last_time", 0);
        // Example: a last upload at 1000 and a current time of 1250 give 250, under 300, so the
        // sync is skipped unless isNewLogin is set; with no stored time the stamp is 0 and the
        // upload runs.
        if (isNewLogin || Utils.TimeUtil.GetCurrentUnixTimeStamp() - lastUploadTime > uploadCooldown)
        {
            if (isNewLogin)
            {
                // Only a new login shows the loading dialog, but both the success and error
                // callbacks end it.
                LoadingDialog2.StartLoading();
            }

            new ApiUploadFriends(this.gameObject)
            {
                OnError = OnUploadFriendsError,
                OnSuccess = OnUploadFriendsSuccess
            }.Request(userInfo, testFriends);
        }
    }

    /// <summary>
    /// 上传FB好友列表成功
    /// </summary>
    /// <param name="data"></param>
    private void OnUploadFriendsSuccess(string data)
    {
        GameEvents.UserUploadedFriends.Invoke();
        LoadingDialog2.EndLoading();
        // The timestamp is stored only on success, so a failed upload can be retried at once.
        PlayerPrefs.SetInt("user_upload_friends_last_time", Utils.TimeUtil.GetCurrentUnixTimeStamp());
    }

    /// <summary>
    /// 上传FB好友列表失败
    /// </summary>
    /// <param name="msg"></param>
    private void OnUploadFriendsError(string msg)
    {
        LoadingDialog2.EndLoading();
    }

    #endregion
    
    protected override bool HandleBackEvent()
    {
        Application.Quit();
        return true;
    }
}
