/*
 * Builds one animated entry of a collection result list. Init snapshots the character's ownership
 * and level-cap state into a CollectStateInfo, shows the not-owned and level-cap overlays as
 * needed, and passes the same snapshot to the level group. It then pops the frame in with a
 * delayed scale tween. UpdateData refreshes the level group only for owned characters, because the
 * snapshot is never rebuilt.
 */
using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class CollectTsumItem : MonoBehaviour
{
    [SerializeField]
    private Transform frame;
    [SerializeField]
    private Image tsumImg;
    [SerializeField]
    private CollectTsumLevelGroup levelInfoGroup;
    [SerializeField]
    private GameObject dontHasGroup;
    [SerializeField]
    private GameObject levelCapGroup;



    private CollectStateInfo info;

    public void Init(Character character, float delay, int tsumCount)
    {
        info = new CollectStateInfo
        {
            character = character,
            tsumCount = tsumCount,
            isHasCharacter = CharacterCollection.Instance.IsHasCharacter(character),
            isLevelCap = character.CollectedTsumCount == character.TsumsRequiredCurrentLevel
        };
        if (!info.isHasCharacter)
        {
            dontHasGroup.gameObject.SetActive(true);
        }
        if (info.isLevelCap)
        {
            levelCapGroup.gameObject.SetActive(true);
        }
        levelInfoGroup.Init(info, true);
        tsumImg.sprite = character.TsumAssetData.sprite;
        // The scale is zeroed first so the OutBack tween grows the frame from nothing, and the
        // delay staggers entries.
        frame.transform.localScale = Vector3.zero;
        frame.DOScale(1, 0.6f).SetEase(Ease.OutBack).SetDelay(delay);
    }

    public void UpdateData()
    {
        if (info.isHasCharacter)
        {
            levelInfoGroup.UpdateData(info.character);
        }
    }
}

/// <summary>
/// One instance is shared by the item and its level group and is filled once in Init, so later
/// changes to the character never update isHasCharacter or isLevelCap.
/// </summary>
public class CollectStateInfo
{
    public Character character;
    public int tsumCount;
    public bool isHasCharacter;
    public bool isLevelCap;
}
