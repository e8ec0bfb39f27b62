/*
 * Reports a fixed point instead of a block: it writes this transform's position into the context
 * and raises AddConnectBlockEvent with a null block.
 */
using UnityEngine;

public class TsumSkillPosition : MonoBehaviour
{
    public void SelectBlock(TsumSkillType tsumSkillType, TsumSkillContext tsumSkillContext)
    {
        if (tsumSkillContext != null)
            tsumSkillContext.position = this.transform.position;
        GameEvents.AddConnectBlockEvent.Invoke(null, tsumSkillType, tsumSkillContext);
    }
}
