/*
 * Forwards calls to the assigned TsumSkillAnimation. Each Start method checks the runtime subtype
 * and does nothing on a mismatch, so one bridge type can serve any skill kind. The scan methods
 * only set flags that ColliderScanBlock reads later, while the select, random and position methods
 * act immediately.
 */
using UnityEngine;

public class TsumSkillEventBridge : MonoBehaviour
{
    [SerializeField]
    public TsumSkillAnimation tsumSkillAnimation;

    public void ExecuteSkill()
    {
        tsumSkillAnimation.ExecuteSkill();
    }

    /// <summary>
    /// 開始選方塊(全部選擇)
    /// </summary>
    public void StartColliderScanAll()
    {
        if (tsumSkillAnimation is TsumSkillColliderScan)
        {
            var tsumSkillColliderScan = tsumSkillAnimation as TsumSkillColliderScan;
            // The flag stays set, since nothing here resets it.
            tsumSkillColliderScan.startColliderScanAll = true;
        }
    }

    /// <summary>
    /// 開始選方塊(單一索引選擇)
    /// </summary>
    /// <param name="index"></param>
    public void StartColliderScanIndex(int index)
    {
        if (tsumSkillAnimation is TsumSkillColliderScan)
        {
            var tsumSkillColliderScan = tsumSkillAnimation as TsumSkillColliderScan;
            // The index must be valid for the scan's collider array, and the flag set here also
            // stays on.
            tsumSkillColliderScan.tsumSkillColliderArray[index].startColliderScan = true;
        }
    }

    /// <summary>
    /// 開始選方塊(全部選擇)
    /// </summary>
    public void StartColliderSelectAll()
    {
        if (tsumSkillAnimation is TsumSkillColliderSelect)
        {
            var tsumSkillColliderSelect = tsumSkillAnimation as TsumSkillColliderSelect;
            tsumSkillColliderSelect.ColliderSelectBlockAll();
        }
    }

    /// <summary>
    /// 開始選方塊(單一索引選擇)
    /// </summary>
    /// <param name="index"></param>
    public void StartColliderSelectIndex(int index)
    {
        if (tsumSkillAnimation is TsumSkillColliderSelect)
        {
            var tsumSkillColliderSelect = tsumSkillAnimation as TsumSkillColliderSelect;
            tsumSkillColliderSelect.ColliderSelectBlockIndex(index);
        }
    }


    public void StartRandomSelectAll()
    {
        if (tsumSkillAnimation is TsumSkillRandomSelect)
        {
            var tsumSkillRandomSelect = tsumSkillAnimation as TsumSkillRandomSelect;
            // Random selection ignores any index at this level; the index variant below passes it
            // on only to the count.
            tsumSkillRandomSelect.RandomSelectBlockAll();
        }
    }

    public void StartRandomSelectIndex(int index)
    {
        if (tsumSkillAnimation is TsumSkillRandomSelect)
        {
            var tsumSkillRandomSelect = tsumSkillAnimation as TsumSkillRandomSelect;
            tsumSkillRandomSelect.RandomSelectBlockIndex(index);
        }
    }

    public void StartPositionSelectAll()
    {
        if (tsumSkillAnimation is TsumSkillPositionSelect)
        {
            var tsumSkillPositionSelect = tsumSkillAnimation as TsumSkillPositionSelect;
            tsumSkillPositionSelect.PositionSelectBlockAll();
        }
    }

    public void StartPositionSelectIndex(int index)
    {
        if (tsumSkillAnimation is TsumSkillPositionSelect)
        {
            var tsumSkillPositionSelect = tsumSkillAnimation as TsumSkillPositionSelect;
            // The index must be valid for the position array.
            tsumSkillPositionSelect.PositionSelectBlockIndex(index);
        }
    }
}
