/*
 * Turns mouse or first-touch input into a chain of touched blocks that share one BlockId. Each
 * frame Update routes input to OnFingerDown, OnFingerMove or OnFingerUp, but not while a skill
 * runs or after game over; GameEvents listeners set both of those flags. Hits come from six short
 * rays cast around the world-space point. CallbackTouched reports each new block together with the
 * previous one through OnTouchBlock. CallbackRelease clears lastBlock, lastRecordPos and
 * lastTouchedBlock, so the next press starts a fresh chain. IsTouchableBlock and
 * GetLastSecondBlock are invoked without null checks, so callers must assign them before input
 * arrives.
 */
using System.Collections.Generic;
using UnityEngine;

public class FingerTouch : MonoBehaviour
{
    public delegate Block LastSecondBlockDelegate();
    public delegate bool TouchableBlockDelegate(Block block);

    /// <summary>
    /// Minimum world-space distance the pointer must travel from lastRecordPos before a move is
    /// processed.
    /// </summary>
    public const float Threshold = 0.3F;
    /// <summary>
    /// Base ray length around the touch point, scaled by the last touched block's x scale. It is
    /// also the unscaled radius within which moving back onto the second-last block counts.
    /// </summary>
    public const float TouchDistance = 0.7F;

    public System.Action<Block, Block> OnTouchBlock { get; set; }
    public System.Action OnRelease { get; set; }
    public System.Action OnTouchBegan { get; set; }

    public TouchableBlockDelegate IsTouchableBlock { get; set; }
    /// <summary>
    /// Supplies the block before the current last one in the chain, so a move back onto it can be
    /// detected.
    /// </summary>
    public LastSecondBlockDelegate GetLastSecondBlock { get; set; }

    /// <summary>
    /// Most recent block reported through OnTouchBlock. It is compared by reference, so the same
    /// block is never reported twice in a row.
    /// </summary>
    private Block lastBlock = null;
    /// <summary>
    /// World position at which lastBlock was recorded, used as the start of the finger's motion
    /// vector in angle checks.
    /// </summary>
    private Vector2 lastRecordPos = Vector2.zero;
    /// <summary>
    /// First available block under the finger. Its scale sets the ray length for the next hit test.
    /// </summary>
    private Block lastTouchedBlock = null;
    private bool isGameOver;
    private bool isSkillRunning;

    private void Start()
    {
        GameEvents.GameOver.AddListener(GameOver);
        GameEvents.SkillBeginEvent.AddListener(SkillBegin);
        GameEvents.SkillFinishEvent.AddListener(SkillFinish);
    }

    private void OnDestroy()
    {
        GameEvents.GameOver.RemoveListener(GameOver);
        GameEvents.SkillBeginEvent.RemoveListener(SkillBegin);
        GameEvents.SkillFinishEvent.RemoveListener(SkillFinish);
    }

    private void GameOver()
    {
        isGameOver = true;
    }

    private void SkillBegin()
    {
        isSkillRunning = true;
    }

    private void SkillFinish()
    {
        isSkillRunning = false;
    }

    void Update()
    {
        if (isSkillRunning || isGameOver)
        {
            return;
        }

        // Mouse input is read only when there are no touches, so one frame never feeds both paths.
        if (Input.touchCount == 0)
        {
            HandleMouse();
        }
        HandleTouch();
    }

    private void HandleMouse()
    {
        // GetMouseButton is also true on the press frame, so the down check must come first.
        if (Input.GetMouseButtonDown(0))
        {
            OnFingerDown(Input.mousePosition);
        }
        else if (Input.GetMouseButton(0))
        {
            OnFingerMove(Input.mousePosition);
        }
        else if (Input.GetMouseButtonUp(0))
        {
            OnFingerUp(Input.mousePosition);
        }
    }

    private void HandleTouch()
    {
        if (Input.touchCount > 0)
        {
            // Only the first touch is read. Press, move and release are all ignored while
            // timeScale is 0, which StartSkill in TsumSkillAnimation sets during a skill cutscene.
            if (Input.GetTouch(0).phase == TouchPhase.Began && Time.timeScale > 0)
            {
                OnFingerDown(Input.GetTouch(0).position);
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved && Time.timeScale > 0)
            {
                OnFingerMove(Input.GetTouch(0).position);
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Canceled || Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                if (Time.timeScale > 0)
                {
                    OnFingerUp(Input.GetTouch(0).position);
                }
            }
        }
    }

    private void OnFingerDown(Vector2 touchPos)
    {
        // Where CustomUtil.IsPointerOverGameObject is true, nothing starts and OnTouchBegan is not
        // raised.
        if (CustomUtil.IsPointerOverGameObject())
        {
            return;
        }

        OnTouchBegan?.Invoke();

        Vector2 pos = Camera.main.ScreenToWorldPoint(touchPos);

        List<Block> availableBlocks = GetAvailableBlocks(pos);
        if (availableBlocks.Count > 0)
        {
            // Each same-id block under the press goes to CallbackTouched in hit order. The list
            // holds no duplicates, so each block is reported and lastBlock ends as the final one.
            for (int i = 0; i < availableBlocks.Count; i++)
            {
                CallbackTouched(availableBlocks[i], pos);
            }
            lastTouchedBlock = availableBlocks[0];
        }
    }

    private void OnFingerMove(Vector2 touchPos)
    {
        if (CustomUtil.IsPointerOverGameObject())
        {
            return;
        }

        Vector2 pos = Camera.main.ScreenToWorldPoint(touchPos);

        // Moves shorter than Threshold are dropped; with Threshold 0.3, a move from (1,1) to
        // (1.2,1) is ignored.
        if (Vector2.Distance(pos, lastRecordPos) < Threshold)
        {
            return;
        }

        List<Block> availableBlocks = GetAvailableBlocks(pos);
        if (availableBlocks.Count > 0)
        {
            Block lastSecondBlock = GetLastSecondBlock();
            Block currentBlock = availableBlocks[0];

            // Landing on the second-last block means the finger may be moving back. It is reported
            // only if IsReturnable agrees, so brushing past that block does not count.
            bool isOnLastSecondBlock = ReferenceEquals(currentBlock, lastSecondBlock);
            if (isOnLastSecondBlock)
            {
                bool isReturnable = IsReturnable(lastBlock, lastSecondBlock, pos);
                if (isReturnable)
                {
                    CallbackTouched(currentBlock, pos);
                }
            }
            else
            {
                // Otherwise the block whose step from lastBlock best matches the finger's motion
                // is chosen, which need not be currentBlock.
                Block nearestBlock = GetNearestBlock(pos, availableBlocks);
                if (nearestBlock)
                {
                    CallbackTouched(nearestBlock, pos);
                }
            }

            // Tracks the first available block, so the next ray cast uses that block's scale.
            if (!object.ReferenceEquals(currentBlock, lastTouchedBlock))
            {
                lastTouchedBlock = currentBlock;
            }
        }
    }

    private void OnFingerUp(Vector2 touchPos)
    {
        CallbackRelease();
    }

    private List<Block> GetAvailableBlocks(Vector2 pos)
    {
        List<Block> touchObjects = GetTouchObjects(pos);
        List<Block> availableBlocks = new List<Block>();
        // The first touchable hit fixes blockId, and -1 means it is not set yet. Hits with ids 4,
        // 7 and 4 keep both blocks with id 4 and drop the 7.
        int blockId = -1;
        for (int i = 0; i < touchObjects.Count; i++)
        {
            if (IsTouchableBlock(touchObjects[i]))
            {
                if (blockId == -1 || touchObjects[i].BlockId == blockId)
                {
                    availableBlocks.Add(touchObjects[i]);
                    if (blockId == -1)
                    {
                        blockId = touchObjects[i].BlockId;
                    }
                }
            }
        }
        return availableBlocks;
    }

    private List<Block> GetTouchObjects(Vector2 pos)
    {
        List<Block> results = new List<Block>();
        Vector2[] touchRays = GetTouchVectorsAround();

        float distance = TouchDistance;
        // Larger blocks get longer rays: a localScale.x of 1.5 makes rays reach 0.7 × 1.5 = 1.05.
        if (lastTouchedBlock != null)
        {
            distance *= lastTouchedBlock.transform.localScale.x;
        }
        foreach (var touchRay in touchRays)
        {
            RaycastHit2D[] hits = Physics2D.RaycastAll(pos, touchRay, distance);
            // Neighbouring rays can hit the same block, so results is checked before adding to
            // keep each block once.
            foreach (var hit in hits)
            {
                Collider2D col = hit.collider;
                if (col)
                {
                    Block block = col.transform.gameObject.GetComponent<Block>();
                    if (block && !results.Contains(block))
                    {
                        results.Add(block);
                    }
                }
            }
        }

        return results;
    }

    private Vector2[] GetTouchVectorsAround()
    {
        // Six unit directions 60 degrees apart; for example, 60 degrees gives (0.5, 0.866).
        float[] angles = new float[] { 0F, 60F, 120F, 180F, 240F, 300F };
        Vector2[] rays = new Vector2[angles.Length];
        for (int i = 0; i < angles.Length; i++)
        {
            float angle = angles[i] * Mathf.Deg2Rad;
            float x = Mathf.Cos(angle);
            float y = Mathf.Sin(angle);
            rays[i] = new Vector2(x, y);
        }
        return rays;
    }

    public void CallbackTouched(Block currentBlock, Vector2 pos)
    {
        // OnTouchBlock receives the new block and the previous one, which is null at the start of
        // a chain. lastRecordPos moves only when a block is accepted.
        if (currentBlock != null && !ReferenceEquals(currentBlock, lastBlock))
        {
            OnTouchBlock?.Invoke(currentBlock, lastBlock);
            lastBlock = currentBlock;
            lastRecordPos = pos;
        }
    }

    public void CallbackRelease()
    {
        // Listeners run before the reset, so during OnRelease lastBlock still holds the chain's
        // final block.
        OnRelease?.Invoke();
        lastBlock = null;
        lastRecordPos = Vector2.zero;
        lastTouchedBlock = null;
    }

    public Block GetNearestBlock(Vector2 pos, List<Block> blocks)
    {
        Block nearestBlock = null;
        float bestAngle = 360F;
        foreach (Block block in blocks)
        {
            Vector2 blockPos = block.transform.position;
            Vector2 lastBlockPos = lastBlock ? (Vector2)lastBlock.transform.position : (Vector2)block.transform.position;
            // The chosen block has the smallest angle between the finger's motion since
            // lastRecordPos and the step from lastBlock to that block. Angles above 90 degrees are
            // rejected, so blocks behind the motion yield null. With no lastBlock the step is zero
            // and Vector2.Angle returns 0, which accepts the first block.
            float blockAngle = Vector2.Angle(pos - lastRecordPos, blockPos - lastBlockPos);
            if (blockAngle <= 90F && blockAngle < bestAngle)
            {
                nearestBlock = block;
                bestAngle = blockAngle;
            }
        }
        return nearestBlock;
    }

    private bool IsReturnable(Block lastBlock, Block lastSecondBlock, Vector2 pos)
    {
        // Moving back counts only within TouchDistance of the second-last block's centre. The
        // motion must also point within 60 degrees of the direction from lastBlock to that block,
        // which is stricter than the 90 degrees used for forward moves.
        if (Vector2.Distance(lastSecondBlock.transform.position, pos) < TouchDistance)
        {
            Vector2 lastSecondBlockPos = lastSecondBlock.transform.position;
            Vector2 lastBlockPos = lastBlock ? (Vector2)lastBlock.transform.position : (Vector2)lastSecondBlock.transform.position;
            float angle = Vector2.Angle(pos - lastRecordPos, lastSecondBlockPos - lastBlockPos);
            return angle <= 60F;
        }
        return false;
    }

    private void ShowTouchPoints(Vector2 posAvailable)
    {
        // Loads a marker prefab, places it at posAvailable and schedules its destruction after 1
        // second through Timer.Schedule.
        GameObject touchPoint = Resources.Load<GameObject>("Prefabs/ConnectionLinePointTest");
        touchPoint = Instantiate(touchPoint, transform);
        touchPoint.transform.position = new Vector2(posAvailable.x, posAvailable.y);
        Timer.Schedule(1F, () =>
        {
            Destroy(touchPoint);
        }, this);
    }
}
