/*
 * Scan-style skill animation that overrides ColliderScanBlock. When startColliderScanAll is set,
 * every collider scans; otherwise only colliders whose own startColliderScan flag is set.
 * TsumSkillEventBridge sets these flags and nothing here clears them, so scanning repeats on each
 * call. Each collider gets a fresh context from SetTsumSkillContext.
 */
using UnityEngine;

public class TsumSkillColliderScan : TsumSkillAnimation
{
    [SerializeField]
    public TsumSkillCollider[] tsumSkillColliderArray;

    [HideInInspector]
    public bool startColliderScanAll;

    protected override void ColliderScanBlock()
    {
        if (startColliderScanAll)
        {
            for (int i = 0; i < tsumSkillColliderArray.Length; i++)
            {
                tsumSkillColliderArray[i].SelectBlock(tsumSkillType, SetTsumSkillContext());
            }
        }
        else
        {
            for (int i = 0; i < tsumSkillColliderArray.Length; i++)
            {
                TsumSkillCollider tsumSkillCollider = tsumSkillColliderArray[i];

                if (tsumSkillCollider.startColliderScan)
                {
                    tsumSkillCollider.SelectBlock(tsumSkillType, SetTsumSkillContext());
                }
            }
        }

    }
}
