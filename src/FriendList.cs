/*
 * Shows the weekly friend leaderboard as a recycled scroll list. The rank API fills models, the
 * player's own row is added and all rows are sorted by score, and one empty container per row is
 * kept in the grid so the grid lays out every row. Only containers in the visible rows, plus one
 * row above and below, hold a FriendCell: cells leaving that range go to a reuse pool and are
 * handed to containers entering it, and every visible cell is rebound to its row. FriendCell draws
 * one row and runs the send-heart flow through a confirm dialog and ApiSendGift. The list reloads
 * when friends are uploaded and shrinks to the player's row on logout.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class FriendCell : MonoBehaviour
{
    [SerializeField] WebRawImage avatarImage;
    [SerializeField] TextMeshProUGUI nameText;
    [SerializeField] TextMeshProUGUI scoreText;
    [SerializeField] Text placeText;
    [SerializeField] Texture2D defaultAvatar;
    [SerializeField] Button sendHeartBtn;
    [SerializeField] GameObject sendHeartBtnGroup;
    FriendItem friendItem;
    /// <summary>
    /// place is the 1-based rank drawn as text; the send-heart group shows only for a logged-in
    /// user on another player's row, and the button inside it only when GiftManager allows a send.
    /// </summary>
    public void SetFriend(FriendItem friendItem, int place)
    {
        this.friendItem = friendItem;
        if (string.IsNullOrEmpty(friendItem.Pic))
        {
            avatarImage.texture = defaultAvatar;
        }
        else
        {
            avatarImage.SetWebSprite(friendItem.Pic);
        }

        nameText.text = friendItem.Name;
        scoreText.text = Utility.FormatNumberWithComma(friendItem.MaxScoreThisWeek);
        placeText.text = place.ToString();
        var me = LoginHelper.GetLoginUserInfo();
        if (me != null && me.Id != friendItem.Id)
            sendHeartBtnGroup.SetActive(true);
        else
            sendHeartBtnGroup.SetActive(false);

        if (GiftManager.Instance.CanSendHeart(friendItem.Id))
        {
            sendHeartBtn.gameObject.SetActive(true);
            // Full alpha is restored because a successful send fades the button to zero and this
            // cell may be reused for another row.
            CustomUtil.SetGroupAlpha(sendHeartBtn.gameObject, 1);
        }
        else
        {
            sendHeartBtn.gameObject.SetActive(false);
        }
    }

    public void SendHeart()
    {
        // Stays disabled until the dialog is cancelled or the request succeeds or fails, which
        // blocks repeated sends.
        sendHeartBtn.interactable = false;
        SendHeartConfirmDialog.ShowDialog(DoSendHeart, CancelSendHeart);
        UserBehavior.Instance.FriendListSendHeart();
    }

    private void DoSendHeart()
    {
        var api = new ApiSendGift(this.gameObject)
        {
            OnSuccess = OnSendHeartComplete,
            OnError = OnSendHeartError
        };
        api.Request(friendItem.Id, 1, 1, "");
    }
    private void CancelSendHeart()
    {
        sendHeartBtn.interactable = true;
    }

    private void OnSendHeartComplete(string data)
    {
        sendHeartBtn.interactable = true;
        // GiftManager keeps the send time and is asked again through CanSendHeart when a row is
        // drawn.
        GiftManager.Instance.SaveSendHeartTime(friendItem.Id);
        ErrorMsgDialog.ShowMsg("Heart Sent!", () =>
        {
            var seq = DOTween.Sequence();
            seq.Append(CustomUtil.DoGroupFade(sendHeartBtn.gameObject, 0, 0.25f).
            SetEase(Ease.InBack));
        });
    }

    private void OnSendHeartError(string msg)
    {
        sendHeartBtn.interactable = true;
        ErrorMsgDialog.ShowMsg("Heart failed to send, please try again!");
    }
}
public class FriendCellContainer : MonoBehaviour
{
    private FriendCell element;

    public FriendCell Element
    {
        get { return element; }
        // Swaps the cell a container holds: the old one is detached and hidden, the new one
        // parented and shown; assigning the same cell does nothing.
        set
        {
            if (element == value)
            {
                return;
            }

            if (element != null)
            {
                this.element.gameObject.transform.SetParent(null);
                this.element.gameObject.SetActive(false);
            }

            element = value;

            if (element != null)
            {
                this.element.gameObject.transform.SetParent(this.transform);
                this.element.gameObject.SetActive(true);
            }
        }
    }
}
public class FriendList : MonoBehaviour
{
    [SerializeField] FriendCellContainer cellContainerPrefab;
    [SerializeField] FriendCell cellPrefab;
    [SerializeField] PlayWithFriendsBtn playWithFriendsPrefab;

    [SerializeField] ScrollRect scrollRect;
    [SerializeField] Transform scrollContent;
    [SerializeField] GridLayoutGroup gridLayoutGroup;

    [SerializeField] GameObject loading;

    /// <summary>
    /// Every row, sorted; after InitCellContainers, cellContainers has the same count and index
    /// order.
    /// </summary>
    List<FriendItem> models;
    List<FriendCellContainer> cellContainers;
    List<FriendCell> cellReusePool;
    /// <summary>
    /// Half-open range of row indices that currently hold cells, as left by the last
    /// AdjustCurrentCells.
    /// </summary>
    int minCellIndex;
    int maxCellIndex;
    /// <summary>
    /// Visible rows from CalculateVisibleRowRange, with one extra row on each side.
    /// </summary>
    int minRowIndex;
    int maxRowIndex;
    bool isCellsLoaded;
    FriendItem myItem;
    PlayWithFriendsBtn playWithFriendsItem;

    private void Start()
    {
        cellContainers = new List<FriendCellContainer>();
        cellReusePool = new List<FriendCell>();
        scrollRect.onValueChanged.AddListener(OnValueChanged);
        LoadCells();
        GameEvents.UserUploadedFriends.AddListener(OnUserUploadFriends);
        GameEvents.LogOutSuccess.AddListener(OnLogout);
    }

    private void OnDestroy()
    {
        scrollRect.onValueChanged.RemoveAllListeners();
        GameEvents.UserUploadedFriends.RemoveListener(OnUserUploadFriends);
        GameEvents.LogOutSuccess.RemoveListener(OnLogout);
    }


    void LoadCells()
    {
        // The spinner appears only when nothing is shown yet, so a reload keeps the old list on
        // screen.
        if (models == null || models.Count == 0)
            loading.SetActive(true);

        var friendsWeeklyRank = new ApiFriendsWeeklyRank(this.gameObject)
        {
            OnError = OnApiError,
            OnSuccess = OnApiSuccess,
            OnCacheRestore = OnApiSuccess
        };
        friendsWeeklyRank.Request();
    }

    void OnApiSuccess(string data)
    {
        loading.SetActive(false);
        models = ApiFriendsWeeklyRank.ParseResponse(data);
        SetData(true);
    }
    void OnApiError(string msg)
    {
        loading.SetActive(false);
        // The old list is kept, but the player's row is removed because SetData adds a fresh one,
        // which would otherwise appear twice.
        if (models != null && models.Count > 0)
            models.Remove(myItem);
        else
            models = new List<FriendItem>();
        SetData(true);
    }

    void SetData(bool isRefresh)
    {
        myItem = ApiFriendsWeeklyRank.GetMyScoreItem();
        models.Add(myItem);
        models.Sort((FriendItem a, FriendItem b) =>
        {
            // Descending by score, e.g. a = 300, b = 500 returns 200, so b comes first.
            return b.MaxScoreThisWeek - a.MaxScoreThisWeek;
        });
        //C#创建Cell集合
        InitCellContainers();
        // From here on scrolling may redraw; OnValueChanged does nothing before the first data.
        isCellsLoaded = true;
        CalculateVisibleRowRange();
        AdjustCurrentCells(isRefresh);
        AddPlayWithFriendsItem();
    }

    void OnUserUploadFriends()
    {
        LoadCells();
    }

    void OnLogout()
    {   
        models = new List<FriendItem>();
        SetData(true);
    }

    void InitCellContainers()
    {
        // Containers are grown or shrunk to one per row.
        if (models.Count > cellContainers.Count)
        {
            int count = models.Count - cellContainers.Count;
            for (int i = 0; i < count; i++)
            {
                var cellContainer = Instantiate(cellContainerPrefab, scrollContent);
                cellContainers.Add(cellContainer);
            }
        }
        else if (models.Count < cellContainers.Count)
        {
            int count = cellContainers.Count - models.Count;
            for (int i = models.Count; i < cellContainers.Count; i++)
            {
                if (cellContainers[i].gameObject)
                {
                    // The cell is moved to the pool first, which also unparents it, so destroying
                    // the container does not destroy a reusable cell.
                    RecycleCell(i);
                    Destroy(cellContainers[i].gameObject);
                }
            }
            // Removed after the loop, which still indexes the old list.
            cellContainers.RemoveRange(models.Count, count);
        }
    }

    public void OnValueChanged(Vector2 value)
    {
        if (!isCellsLoaded)
        {
            return;
        }
        CalculateVisibleRowRange();
        AdjustCurrentCells(false);
    }

    void AdjustCurrentCells(bool isRefresh)
    {
        //计算要显示的Cell范围
        int start = minRowIndex * GetCellColumnCount();
        // Rows become item indices, e.g. two columns and rows -1 to 5 give -2 to 10, and clamping
        // below gives 0 to 10 when there are at least ten rows.
        int end = maxRowIndex * GetCellColumnCount();
        //修正Cell范围
        start = Mathf.Max(start, 0);
        end = Mathf.Min(end, models.Count);

        //如果没有变化就不更新了
        if (!isRefresh && start == minCellIndex && end == maxCellIndex)
        {
            return;
        }

        //回收不需要显示的cell
        for (int i = minCellIndex; i < start && i < maxCellIndex; i++) RecycleCell(i);
        // Old indices at or past the new end are recycled.
        for (int i = Mathf.Max(end, minCellIndex); i < maxCellIndex; i++) RecycleCell(i);

        //滚动容器就是只负责创建和回收Container，有Element的Container只负责更新内容
        for (int i = start; i < this.cellContainers.Count && i < end; i++)
        {
            FriendCellContainer cellContainer = this.cellContainers[i];

            //如果这里没有创建Cell， 就去复用池里拿，没有就创建一个新的
            if (i < minCellIndex || i >= maxCellIndex)
            {
                cellContainer.Element = GetCellElement(i);
            }

            // Every visible row is rebound, so kept cells also show refreshed data.
            ElementInit(cellContainer, models[i], i);
        }

        //记录下当前显示的cell区域，和minRowIndex有区别
        minCellIndex = start;
        maxCellIndex = end;
    }

    void ElementInit(FriendCellContainer cellContainer, FriendItem friendItem, int index)
    {
        cellContainer.Element.SetFriend(friendItem, index + 1);
    }


    void CalculateVisibleRowRange()
    {
        var height = scrollRect.viewport.rect.height;
        var anchoredPosition = scrollRect.content.anchoredPosition;
        var posY = anchoredPosition.y;

        // e.g. row height 200, content offset 450, viewport 800: rows 2 - 1 = 1 to 6 + 1 = 7.
        minRowIndex = (int)(posY / GetCellHeight()) - 1;
        maxRowIndex = (int)((posY + height) / GetCellHeight()) + 1;
    }
    /// <summary>
    /// 获取列数
    /// </summary>
    /// <returns></returns>
    int GetCellColumnCount()
    {
        return gridLayoutGroup.constraintCount;
    }
    /// <summary>
    /// 获取每个Cell的高度包括间距
    /// </summary>
    /// <returns></returns>
    float GetCellHeight()
    {
        //固定高度的gridlayout cellSize是精准的
        return gridLayoutGroup.cellSize.y + gridLayoutGroup.spacing.y;
    }

    /// <summary>
    /// 滚动到某个索引
    /// </summary>
    /// <param name="index"></param>
    void ScrollToCell(int index)
    {
        var pos = scrollRect.content.anchoredPosition;
        // Puts row index - 1 at the top of the viewport; indices 0 and 1 both give 0.
        pos.y = Mathf.Max(0, (index - 1) * GetCellHeight());
        scrollRect.content.anchoredPosition = pos;
    }

    /// <summary>
    /// Adds one instance when logged out; SetData calls it on every refresh.
    /// </summary>
    void AddPlayWithFriendsItem()
    {
        if (!LoginHelper.IsLoggedIn() && playWithFriendsItem == null)
        {
            playWithFriendsItem = Instantiate(playWithFriendsPrefab, scrollContent);
        }
    }
    #region cellcontainer 复用
    FriendCell GetCellElement(int cellIndex)
    {
        var cellContainer = this.cellContainers[cellIndex];
        if (this.cellReusePool.Count > 0)
        {
            // Pooled cells are taken last-in first-out.
            var cellElement = cellReusePool[cellReusePool.Count - 1];
            this.cellReusePool.RemoveAt(cellReusePool.Count - 1);
            cellElement.transform.SetParent(cellContainer.transform);
            // Reset because a cell detached from its old container keeps a leftover position.
            cellElement.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
            return cellElement;
        }
        else
        {
            var cellElement = Instantiate(cellPrefab, cellContainer.transform);
            return cellElement;
        }
    }

    void RecycleCell(int cellIndex)
    {
        // Indices past the container list, possible after it shrinks, are ignored.
        if (cellIndex >= cellContainers.Count)
        {
            return;
        }
        var cellContainer = cellContainers[cellIndex];
        if (cellContainer.Element != null)
        {
            cellReusePool.Add(cellContainer.Element);
            // Setting null detaches and hides the cell through the Element setter.
            cellContainer.Element = null;
        }
    }
    #endregion
}
