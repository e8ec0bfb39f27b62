/*
 * Spawns a ghost at a world position with a radius taken from the current character's skill value,
 * then collects the blocks it touches when OnAction is called. OnAction queries colliders
 * overlapping the circle and keeps those with a Block whose centre is within the radius plus a
 * size allowance. It then passes that list to the stored callback and destroys the ghost. Start
 * creates the lists, so it must run before OnAction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DolleyGhostEffect : MonoBehaviour
{
    /// <summary>
    /// Show always overwrites this default.
    /// </summary>
    private float circleRadius = 1.5f;

    private List<Block> skillBlocks;

    private List<Collider2D> skillBlockColliders;

    private Collider2D[] collider2Ds;

    Action<List<Block>> onAction;

    public static void Show(Transform parent, Vector2 position, Action<List<Block>> onAction)
    {
        var ghost = GameObject.Instantiate(Resources.Load<DolleyGhostEffect>("Prefabs/Effects/DolleyGhostEffect"), parent);
        ghost.circleRadius = CharacterCollection.Instance.CurrentCharacter.SkillValue;
        ghost.transform.position = position;
        ghost.onAction = onAction;
    }

    private void Start()
    {
        skillBlockColliders = new List<Collider2D>();
        skillBlocks = new List<Block>();
    }

    public void OnAction()
    {
        Vector2 ghostPos = transform.position;
        collider2Ds = Physics2D.OverlapCircleAll(transform.position, circleRadius);
        for (int i = 0; i < collider2Ds.Length; i++)
        {
            Collider2D col = collider2Ds[i];
            if (null == col)
            {
                break;
            }

            Vector2 colPos = col.transform.position;
            // Colliders already recorded are skipped, so each block appears in the list at most
            // once.
            if (!skillBlockColliders.Contains(col))
            {
                Block block = col.GetComponent<Block>();
                if (null != block)
                {
                    // The allowance is 0.73 for a normal block and 0.73 × 1.8 = 1.314 for a big
                    // one. With a radius of 1.5, a big block counts if its centre is under 2.814
                    // away.
                    var size = block.IsBigBlock ? 1.8f : 1f;
                    if (Vector2.Distance(ghostPos, colPos) < circleRadius + 0.73f * size)
                    {
                        skillBlockColliders.Add(col);
                        skillBlocks.Add(block);
                    }
                }
            }
        }

        // The callback receives the ghost's own list instance, and the ghost is destroyed
        // immediately afterwards.
        onAction?.Invoke(skillBlocks);
        Hide();
    }

    /// <summary>
    /// 销毁
    /// </summary>
    private void Hide()
    {
        Destroy(gameObject);
    }
}
