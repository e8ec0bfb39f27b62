/*
 * Finds blocks inside a circle or box around this transform and reports each through
 * GameEvents.AddConnectBlockEvent with the skill type and context. skillBlocks remembers the
 * colliders already reported across calls, so repeated scans on the same object report each block
 * once. tsumSkillColliderType chooses the shape, and SetCircleRadius or SetBoxSize should be
 * called before scanning. Start must have run first, because it creates the list.
 */
using System.Collections.Generic;

using UnityEngine;

public class TsumSkillCollider : MonoBehaviour
{
    List<Collider2D> skillBlocks;
    Collider2D[] collider2Ds;
    [HideInInspector]
    public bool startColliderScan;

    public TsumSkillColliderType tsumSkillColliderType;
    private float circleRadius = 1f;
    private Vector2 boxSize = Vector2.one;

    /// <summary>
    /// 設置圓型碰撞器半徑.
    /// </summary>
    /// <param name="circleRadius"></param>
    public void SetCircleRadius(float circleRadius)
    {
        this.circleRadius = circleRadius;
    }

    /// <summary>
    /// 設置方型碰撞器尺寸.
    /// </summary>
    /// <param name="boxSize"></param>
    public void SetBoxSize(Vector2 boxSize)
    {
        this.boxSize = boxSize;
    }

    void Start()
    {
        skillBlocks = new List<Collider2D>();
    }

    public void SelectBlock(TsumSkillType tsumSkillType, TsumSkillContext tsumSkillContext)
    {
        switch (tsumSkillColliderType)
        {
            case TsumSkillColliderType.Circle:
            // The circle shape also handles any value other than Box.
            default:
                collider2Ds = Physics2D.OverlapCircleAll(this.transform.position, circleRadius);
                Vector2 selfPos = transform.position;
                for (int i = 0; i < collider2Ds.Length; i++)
                {
                    // A null entry ends the loop early instead of being skipped.
                    if (null == collider2Ds[i])
                    {
                        break;
                    }
                    Vector2 selectBlockPos = collider2Ds[i].gameObject.transform.position;
                    //防止重複選擇
                    if (!skillBlocks.Contains(collider2Ds[i]))
                    {
                        var block = collider2Ds[i].GetComponent<Block>();
                        if (null != block)
                        {
                            // Centre distance must be under the radius plus 0.73, or 0.73 × 1.8 =
                            // 1.314 for big blocks; with radius 1, a big block 2.2 away passes
                            // (2.2 < 2.314) but a normal one does not (2.2 ≥ 1.73).
                            if (Vector2.Distance(selfPos, selectBlockPos) < circleRadius + 0.73f * (block.IsBigBlock ? 1.8f : 1f))
                            {
                                skillBlocks.Add(collider2Ds[i]);
                                if (tsumSkillContext != null)
                                    tsumSkillContext.position = this.transform.position;
                                GameEvents.AddConnectBlockEvent.Invoke(block, tsumSkillType, tsumSkillContext);
                            }
                        }
                    }
                }
                break;
            case TsumSkillColliderType.Box:
                // The box is axis-aligned at angle 0, and unlike the circle no extra distance
                // filter is applied.
                collider2Ds = Physics2D.OverlapBoxAll(this.transform.position, boxSize, 0);
                for (int i = 0; i < collider2Ds.Length; i++)
                {
                    if (null == collider2Ds[i])
                    {
                        break;
                    }
                    //防止重複選擇
                    if (!skillBlocks.Contains(collider2Ds[i]))
                    {
                        var block = collider2Ds[i].GetComponent<Block>();
                        if (null != block)
                        {
                            skillBlocks.Add(collider2Ds[i]);
                            if (tsumSkillContext != null)
                                tsumSkillContext.position = this.transform.position;
                            GameEvents.AddConnectBlockEvent.Invoke(block, tsumSkillType, tsumSkillContext);
                        }
                    }
                }
                break;
        }

    }
}
