using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TsumCollection : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    private enum DragType
    {
        None,
        Horizontal,
        Vertical
    }

    private const int pageItemCount = 6;

    private List<Character> characters;
    private List<Character> unCollectedCharacters;

    private List<TsumCell> tsumcells;
    private List<TsumCellFrame> TsumCellFrames;
    private Queue<TsumCell> tsumCellPool;

    private int page;
    private int totalPage;
    private System.Action<TsumCell, Character> selectTsumEvent;

    [SerializeField] private Canvas canvs;
    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private RectTransform content;
    [SerializeField] private TsumCell tsumCellPrefab;
    [SerializeField] private TsumCellFrame tsumCellFramePrefab;
    [SerializeField] private HorizontalLayoutGroup layoutGroup;

    [Header("Dots")]
    [SerializeField] private Image dotPrefab;
    [SerializeField] private Sprite selectDot;
    [SerializeField] private Button upBtn;
    [SerializeField] private Button downBtn;
    [SerializeField] private Transform dotContainer;

    private Vector2 currentPos;
    private Sprite unSelectDot;
    private Vector2 horizontalOffect;
    private Vector2 verticalOffect;
    private List<Image> dots;

    #region 滑動要素
    private DragType dragType;
    private float beginX;
    private bool isDrag;
    #endregion

    private RectTransform cell;
    private float? contentTargetX;

    public void Init(System.Action<TsumCell, Character> selectTsumEvent)
    {
        int index = CharacterCollection.Instance.GetCurrentCharacterIndex();
        index = index == -1 ? 0 : index;
        page = index / pageItemCount;

        this.selectTsumEvent = selectTsumEvent;
        TsumCellFrames = new List<TsumCellFrame>();
        tsumCellPool = new Queue<TsumCell>();
        tsumcells = new List<TsumCell>();
        LoadCharacterData();
        LoadCell();
        LoadDots();

        if (content.childCount > 0)
        {
            content.anchoredPosition = new Vector2 (-((content.GetChild(0).GetComponent<RectTransform>().sizeDelta.x + layoutGroup.spacing) * page), content.anchoredPosition.y);
            contentTargetX = content.anchoredPosition.x;
        }

        CharacterCollection.Instance.CharacterSkillUpgradedEvent.AddListener(SingleRefresh);
        CharacterCollection.Instance.NewCharacterCollectedEvent.AddListener(AddNewCharacter);
        upBtn.onClick.AddListener(OnUpPageClick);
        downBtn.onClick.AddListener(OnDownPageClick);
    }

    private void OnDestroy()
    {
        CharacterCollection.Instance.CharacterSkillUpgradedEvent.RemoveListener(SingleRefresh);
        CharacterCollection.Instance.NewCharacterCollectedEvent.RemoveListener(AddNewCharacter);
    }

    private void LoadCell()
    {
        //所有頁數量
        totalPage = (characters.Count / pageItemCount) + ((characters.Count % pageItemCount) > 0 ? 1 : 0);

        for (int i = 0; i < totalPage; i++) //iterate page amount
        {
            TsumCellFrame TsumCellFrame = Instantiate(tsumCellFramePrefab, content);
            TsumCellFrames.Add(TsumCellFrame);
            SetFrameData(TsumCellFrame, i);
        }

        LoadCellData();
    }

    private void LoadCellData()
    {
        for (int i = page - 1; i <= page + 1; i++)
        {
            if (CustomUtil.InBetween(i, 0, TsumCellFrames.Count))
            {
                TsumCellFrames[i].LoadCells();
            }
        }
    }

    private void SetFrameData(TsumCellFrame frame, int page)
    {
        Character[] pageCharacters = new Character[pageItemCount];
        int length = (page == totalPage - 1) ? characters.Count - page * pageItemCount : pageItemCount;
        characters.CopyTo(page * pageItemCount, pageCharacters, 0, length);

        frame.Init(new TsumCellFrameData
        {
            characters = pageCharacters,
            createEvent = CreateCell,
            selectTsumEvent = selectTsumEvent,
            recycleTsumEvent = FrameRecycleEvent
        });
    }

    /// <summary>
    /// 更新cell物件
    /// </summary>
    private void UpdateFrame(int pageNum)
    {
        if (TsumCellFrames.Count < pageNum)
        {
            for (int i = TsumCellFrames.Count; i < pageNum; i++)
            {
                TsumCellFrame TsumCellFrame = Instantiate(tsumCellFramePrefab, content);
                TsumCellFrames.Add(TsumCellFrame);
                SetFrameData(TsumCellFrame, i);
                if (page == TsumCellFrames.Count - 2)
                {
                    TsumCellFrame.LoadCells();
                }

                dots.Add(Instantiate(dotPrefab, dotContainer));
            }
        }
        else
        {
            LoadCharacterData();
            int lastCharactersCount = CharacterCollection.Instance.CollectedCharacters.Count;
            int index = ((lastCharactersCount / pageItemCount) + ((lastCharactersCount % pageItemCount) > 0 ? 1 : 0)) - 1;
            for (int i = index; CustomUtil.InBetween(i, 0, TsumCellFrames.Count); i++)
            {
                SetFrameData(TsumCellFrames[i], i);
                TsumCellFrames[i].Refresh();
            }
        }
    }

    private TsumCell CreateCell(Transform parent)
    {
        TsumCell newtsumCell = null;
        if (tsumCellPool.Count > 0)
        {
            newtsumCell = tsumCellPool.Dequeue();
            newtsumCell.transform.SetParent(parent, false);
        }
        else
        {
            newtsumCell = Instantiate(tsumCellPrefab, parent);
            tsumcells.Add(newtsumCell);
        }

        newtsumCell.gameObject.SetActive(true);

        return newtsumCell;
    }

    private void FrameRecycleEvent(TsumCell tsumCell)
    {
        tsumCellPool.Enqueue(tsumCell);
        tsumCell.gameObject.SetActive(false);
    }

    private void TryRecycleAndCreate(int direction)
    {
        if (direction == 1)
        {
            OnRecycleAndCreate(page - 2, page + 1);
        }
        else if (direction == -1)
        {
            OnRecycleAndCreate(page + 2, page - 1);
        }
    }

    private void OnRecycleAndCreate(int recyclePage, int createPage)
    {
        //Recycle
        int validatePage = recyclePage;
        if (CustomUtil.InBetween(validatePage, 0, TsumCellFrames.Count))
        {
            TsumCellFrames[validatePage].Recycle();
        }

        //Create
        validatePage = createPage;
        if (CustomUtil.InBetween(validatePage, 0, TsumCellFrames.Count))
        {
            TsumCellFrames[validatePage].LoadCells();
        }
    }

    private void LoadDots()
    {
        dots = new List<Image>();
        for (int i = 0; i < TsumCellFrames.Count; i++)
        {
            dots.Add(Instantiate(dotPrefab, dotContainer));
        }

        if (dots.Count > page)
        {
            unSelectDot = dots[page].sprite;
            dots[page].sprite = selectDot;
        }
    }

    private void SingleRefresh(Character character)
    {
        tsumcells.Find(x => x.TryRefresh(character.ID));
    }

    private void AddNewCharacter(Character character)
    {
        UpdateFrame(totalPage);
    }

    private void LoadCharacterData()
    {
        characters = new List<Character>();
        characters = CharacterCollection.Instance.CollectedCharacters.Clone();

        //Load UnCollected datas
        foreach (var item in CharacterDatabase.Instance.GetCharacterInfos())
        {
            if (characters.Find(x => x.ID == item.Value.ID) == null)
            {
                Character character = new Character(item.Value.ID);
                characters.Add(character);
            }
        }
    }

    private void Update()
    {
#if UNITY_EDITOR
        if (Input.GetKeyDown(KeyCode.Space))
        {
            CharacterCollection.Instance.CollectTsums((new Dictionary<int, int>
            {
                {4, 200}
            }));
            SingleRefresh(new Character(4));
        }
#endif
    }
        
    #region 位置器為

    private RectTransform Cell
    {
        get
        {
            if (null == cell)
            {
                if (content.childCount > 0)
                {
                    cell = content.GetChild(0).GetComponent<RectTransform>();
                }
            }
            return cell;
        }
    }
    #endregion

    #region 按鈕
    private void OnUpPageClick()
    {
        DoAnchorMove(-1);
    }

    private void OnDownPageClick()
    {
        DoAnchorMove(1);
    }
    #endregion

    #region 滑動事件

    public void OnDrag(PointerEventData eventData)
    {
        content.DOAnchorPosX(eventData.position.x - horizontalOffect.x, 0.1f);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (Input.touchCount > 1)
        {
            return;
        }

        if (!RectTransformUtility.RectangleContainsScreenPoint(scrollRect.viewport, eventData.position, canvs.worldCamera))
        {
            return;
        }

        dragType = DragType.Horizontal;

        beginX = content.anchoredPosition.x;
        horizontalOffect = eventData.position - content.anchoredPosition;
    }

    /// <summary>
    /// 外部做的移動，透過這個function來執行
    /// </summary>
    /// <param name="direction">-1前一頁 1下一頁</param>
    private void DoAnchorMove(int direction,bool isOnce = false)
    {
        contentTargetX = contentTargetX == null ? beginX : contentTargetX;
        float pageWidth = Cell.sizeDelta.x + layoutGroup.spacing;
        float targetX = LimitValue(contentTargetX.Value + (pageWidth * direction));
        contentTargetX = targetX;
        if (isOnce)
        {
            content.anchoredPosition = new Vector2(targetX, content.anchoredPosition.y);
        }
        else
        {
            content.DOKill();
            content.DOAnchorPosX(targetX, 0.3f).OnComplete(()=> { });
        }
        direction = -direction;
        if (CustomUtil.InBetween(page + direction, 0, dots.Count))
        {
            dots[page].sprite = unSelectDot;
            page += direction;
            dots[page].sprite = selectDot;
        }

        TryRecycleAndCreate(direction);
    }
        private float LimitValue(float v)
    {
        float contentWidth = (Cell.sizeDelta.x + layoutGroup.spacing) * (content.childCount - 1) * -1;
        return Mathf.Min(0, Mathf.Max(contentWidth, v));
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (dragType == DragType.Horizontal)
        {
            if (Cell)
            {
                if (Mathf.Abs(eventData.delta.x) > 5)
                {
                    DoAnchorMove(eventData.delta.x > 0 ? 1 : -1);
                }
                else if (Mathf.Abs(content.anchoredPosition.x - beginX) > (Cell.sizeDelta.x / 2))
                {
                    DoAnchorMove(content.anchoredPosition.x > beginX ? 1 : -1);
                }
                else
                {
                    DoAnchorMove(0);
                }
            }
        }
        dragType = DragType.None;
    }
    #endregion
}
