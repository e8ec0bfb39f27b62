using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// The gift box of GiftListDialog: the server's gifts (ApiGiftList, always asked afresh, since a
/// cached list would offer gifts already claimed) followed by the local ticket gifts kept in
/// PlayerPrefs "local_gifts", one GiftCell in its own container each. A claimed gift
/// (GameEvents.GiftChecked) leaves the list.
/// </summary>
public class GiftList : MonoBehaviour
{
    [SerializeField] GiftCellContainer cellContainerPrefab;
    [SerializeField] GiftCell cellPrefab;
    [SerializeField] Transform scrollContent;
    [SerializeField] GameObject loading;

    List<GiftItem> serverGifts = new List<GiftItem>();
    readonly List<KeyValuePair<GiftItem, GiftCellContainer>> cells = new List<KeyValuePair<GiftItem, GiftCellContainer>>();

    private void Start()
    {
        GameEvents.GiftChecked.AddListener(OnGiftChecked);
        SetData();
        loading.SetActive(true);
        new ApiGiftList(gameObject)
        {
            OnSuccess = OnApiSuccess,
            OnError = OnApiError
        }.Request(true);
    }

    private void OnDestroy()
    {
        GameEvents.GiftChecked.RemoveListener(OnGiftChecked);
    }

    void OnApiSuccess(string data)
    {
        loading.SetActive(false);
        serverGifts = ApiGiftList.ParseResponse(data);
        SetData();
    }

    void OnApiError(string msg)
    {
        loading.SetActive(false);
    }

    void SetData()
    {
        foreach (var cell in cells)
        {
            Destroy(cell.Value.gameObject);
        }
        cells.Clear();

        var gifts = new List<GiftItem>(serverGifts);
        gifts.AddRange(GetLocalGifts());
        for (int i = 0; i < gifts.Count; i++)
        {
            var container = Instantiate(cellContainerPrefab, scrollContent);
            container.Element = Instantiate(cellPrefab, container.transform);
            container.Element.SetItem(gifts[i], i + 1);
            cells.Add(new KeyValuePair<GiftItem, GiftCellContainer>(gifts[i], container));
        }
    }

    /// <summary>
    /// The stored form is the one GiftCell reads: a JSON array of {gift_id, gift_type, gift_count}.
    /// </summary>
    static List<GiftItem> GetLocalGifts()
    {
        var result = new List<GiftItem>();
        var localGifts = PlayerPrefs.GetString("local_gifts");
        if (string.IsNullOrEmpty(localGifts))
        {
            return result;
        }
        var giftArray = JSONNode.Parse(localGifts).AsArray;
        for (int i = 0; i < giftArray.Count; i++)
        {
            result.Add(new GiftItem()
            {
                GiftId = giftArray[i]["gift_id"],
                GiftType = giftArray[i]["gift_type"].AsInt,
                GiftCount = giftArray[i]["gift_count"].AsInt
            });
        }
        return result;
    }

    void OnGiftChecked(GiftItem gift)
    {
        int index = cells.FindIndex(cell => cell.Key.GiftId == gift.GiftId && cell.Key.GiftType == gift.GiftType);
        if (index >= 0)
        {
            Destroy(cells[index].Value.gameObject);
            serverGifts.Remove(cells[index].Key);
            cells.RemoveAt(index);
        }
    }
}
