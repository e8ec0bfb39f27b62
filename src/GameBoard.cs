/*
 * Runs a board of falling character blocks: the player drags a chain through touching blocks of
 * one character, and the chain explodes, scores and is replaced by new blocks. FingerTouch
 * callbacks grow or shrink connectingBlocks, and UpdatePossibleBlocks works out which blocks may
 * join next. On release the chain goes through Explode and DoExplode, which hand OnExplodeComplete
 * to Block.Explode; that callback returns the used blocks to reusableBlocks and calls
 * GenerateBlocks to refill the board. Skill events and the end-of-game rewards fill
 * connectingBlocks directly and then use the same DoExplode path. OnGameReady gates block
 * generation, the idle hint timer and the fever music.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Keeps every block on the board in one list, blocks, which is the single source for touch checks,
/// hints, skill picks and fever gravity changes. SetBlockContent is the only place that adds to it,
/// and DoExplode is the usual place that removes from it.
/// </summary>
public class GameBoard : MonoBehaviour
{
    /// <summary>
    /// Push strength handed to every block's SetRigibodyForce when the refresh button shakes the
    /// board.
    /// </summary>
    private int force = 100;
    [SerializeField]
    private Block blockPrefab;
    [SerializeField]
    private ConnectionText connectionText;
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private Transform scoreText;
    [SerializeField]
    private Transform coinText;
    [SerializeField]
    private Transform feverScoreText;
    [SerializeField]
    private Transform skillTransform;
    [SerializeField]
    private Transform feverProTransform;
    private List<Character> characters; //Display characters list
    private List<Block> blocks; //Display blocks list
    private Stack<Block> reusableBlocks; //Recyclable blocks list

    private List<Block> connectingBlocks; //The block list which are connecting
    private List<Block> possibleBlocks;
    private List<Block> possibleNextBlocks;
    /// <summary>
    /// Blocks whose explosion has started but whose OnExplodeComplete recycling has not yet run.
    /// Skill picks and bubble radius checks skip them, so one block cannot be taken into a second
    /// explosion while it is still animating.
    /// </summary>
    private List<Block> explodeBlocks;  //For collect the explode list            
    /// <summary>
    /// Blocks turned into bubbles by GenBubblesOnReach7 and still on the board. FinalBubbleReward
    /// uses this list at game end, and BubbleExplode removes each entry once that bubble has burst.
    /// </summary>
    private List<Block> bubbles;
    private List<Block> hintBlocks;   //The blocks which those are connectable at hint time

    private float timeSinceLastUpdateBlocks = 0.0f;
    private float timeSinceLastUpdateHint = 0;

    private FingerTouch fingerTouch;
    private int generatedBlockCount = 0;    //The count of numbers have generated.
    private int bigBlockOrder = 0;      //BigBlock generation order number
    private bool isFever = false;
    private bool isGameReady, isGameOver;
    /// <summary>
    /// Number of key slots handed out so far. GenerateBlocks only places a key (id -1) while this
    /// is below maxKeyCount.
    /// </summary>
    private int currentKeyCount = 0;

    /// <summary>
    /// Weight table for the first three games, one row per game. Each row has 5 weights; with
    /// fewer characters on the board only the first characters.Count of them are drawn from.
    /// </summary>
    private float[,] firstGamesWeights = new float[3, 5] {
       { 1,1,1,1,0.3f},
       { 1,1,1,0.5f,1},
       { 1,1,0.7f,1,1}
    };

    /// <summary>
    /// Seconds with no touch before CheckHint shows a hint line.
    /// </summary>
    private const float waitShowHintTime = 3.0f;
    private const int maxKeyCount = 3;
    /// <summary>
    /// Positions gathered from GenDolley events. SkillGenDolley turns each one into a delayed
    /// effect and then empties the list.
    /// </summary>
    private List<Vector2> skillPositions;
    private int totalGameNum = 0;
    [SerializeField]
    private MButton refreshBtn;
    [SerializeField]
    private GameObject[] refreshArea;
    /// <summary>
    /// True while a hint is showing. It stops the idle timer in CheckHint until HidePossibleHint
    /// resets it on the next touch.
    /// </summary>
    private bool isHint;
    #region Unity lifecycle

    void Start()
    {
        // Initialize has to run before the listeners below are added, because several handlers use
        // the lists it creates.
        Initialize();
        Singleton<GameplayRules>.Instance.Init();
        GameEvents.FinalSkillRewardEvent.AddListener(FinalSkillReward);
        GameEvents.FinalBubbleRewardEvent.AddListener(FinalBubbleReward);

        GameEvents.GameReady.AddListener(OnGameReady);
        GameEvents.GameOver.AddListener(OnGameOver);
        GameEvents.BlockFlyEvent.AddListener(OnBlockFlyEvent);
        GameEvents.SkillExecuteEvent.AddListener(SkillExecuteEvent);
        GameEvents.AddConnectBlockEvent.AddListener(AddConnectBlockEvent);
        GameEvents.AddRandomBlockEvent.AddListener(AddRandomBlockEvent);
        GameEvents.SkillBeginEvent.AddListener(OnSkillBeginEvent);
        ScoreManager.FeverEnterEvent.AddListener(FeverEnter);
        ScoreManager.FeverExitEvent.AddListener(FeverExit);

        // Each AddListener here has a matching RemoveListener in OnDestroy. The GameEvents and
        // ScoreManager events are static, so a destroyed board would otherwise still receive
        // calls.
        refreshBtn.onClick.AddListener(RefreshBlockPos);
    }

    void Initialize()
    {
        // Shares the session's character list. Random character picks and GetCharacter lookups
        // both read from it.
        characters = GameSession.CurrentSession.Characters;

        //Initial lists
        blocks = new List<Block>();
        reusableBlocks = new Stack<Block>();

        connectingBlocks = new List<Block>();
        possibleBlocks = new List<Block>();
        possibleNextBlocks = new List<Block>();
        explodeBlocks = new List<Block>();
        bubbles = new List<Block>();
        hintBlocks = new List<Block>();

        fingerTouch = GetComponent<FingerTouch>();
        // FingerTouch only reports touches. Which blocks count as touchable, the backtrack target,
        // and what happens on touch and release are all decided by these GameBoard methods.
        fingerTouch.IsTouchableBlock = IsTouchableBlock;
        fingerTouch.GetLastSecondBlock = GetLastSecondBlock;
        fingerTouch.OnTouchBlock = OnTouchBlock;
        fingerTouch.OnRelease = OnTouchRelease;
        fingerTouch.OnTouchBegan = OnTouchBegan;
        
        //Ini generate block count
        generatedBlockCount = 0;
        //UnityEngine.Random.range of BigBlockOrder is between 50 and 500
        bigBlockOrder = UnityEngine.Random.Range(50, 500);

        // Read before the increment, so the first game ever sees 0 and uses row 0 of
        // firstGamesWeights.
        totalGameNum = CPlayerPrefs.GetInt("game_number", 0);
        CPlayerPrefs.SetInt("game_number", totalGameNum + 1);
        ProbabilityConfig.Instance.Init();
        // Preload blocks before game ready
        PreloadBlocks();
    }

    void OnDestroy()
    {
        GameEvents.FinalSkillRewardEvent.RemoveListener(FinalSkillReward);
        GameEvents.FinalBubbleRewardEvent.RemoveListener(FinalBubbleReward);

        GameEvents.GameReady.RemoveListener(OnGameReady);
        GameEvents.GameOver.RemoveListener(OnGameOver);
        GameEvents.BlockFlyEvent.RemoveListener(OnBlockFlyEvent);
        GameEvents.SkillExecuteEvent.RemoveListener(SkillExecuteEvent);
        GameEvents.AddConnectBlockEvent.RemoveListener(AddConnectBlockEvent);
        GameEvents.AddRandomBlockEvent.RemoveListener(AddRandomBlockEvent);
        GameEvents.SkillBeginEvent.RemoveListener(OnSkillBeginEvent);
        ScoreManager.FeverEnterEvent.RemoveListener(FeverEnter);
        ScoreManager.FeverExitEvent.RemoveListener(FeverExit);

        refreshBtn.onClick.RemoveListener(RefreshBlockPos);
    }

    #endregion

    #region GameEvent

    //Start to show block when game get ready.
    protected void OnGameReady()
    {
        isGameReady = true;
        // Fills the board with 45 blocks and reserves no slots for bubbles. Key generation is
        // allowed, so the middle slot can become a key.
        GenerateBlocks(45, 0, true);
        SoundManager.PlayLevelMusic();
    }

    private void OnGameOver()
    {
        // OnTouchRelease returns early once isGameOver is set, so it has to run first. A chain
        // still held at game over therefore explodes before the flag blocks further input.
        OnTouchRelease();
        HidePossibleHint();
        isGameOver = true;
        SoundManager.StopLevelMusic();
        SoundManager.StopFeverMusic();
        SoundManager.Reset();
    }

    private void OnSkillBeginEvent()
    {
        connectionText.Hide();
        ResetBlockColors();

        possibleBlocks.Clear();
        possibleNextBlocks.Clear();
        BubbleRing.Hide();
        connectingBlocks.ForEach(x => x.HidePoint());
        connectingBlocks.Clear();
        UpdateConnectBlock();
    }

    private void OnBlockFlyEvent(BlockFlyInfo blockFlyInfo)
    {
        // A null info has nothing to fly. Flies after game over still run, because the final
        // rewards count their cleared blocks through onComplete.
        if (blockFlyInfo == null) return;
        ShowFloatingTsum(blockFlyInfo);
    }

    private void ShowFloatingTsum(BlockFlyInfo blockFlyInfo)
    {
        // A leader flies to the skill gauge position and any other block flies to the fever gauge.
        // Both paths pass onComplete through unchanged.
        if (blockFlyInfo.isLeader)
        {
            ExplodeEffects.Instance.ShowFloatingTsum(blockFlyInfo.rotation, blockFlyInfo.position, skillTransform.position, blockFlyInfo.sprite, () =>
            {
                blockFlyInfo.onComplete?.Invoke();
            });
        }
        else
        {
            ExplodeEffects.Instance.ShowFloatingTsum(blockFlyInfo.rotation, blockFlyInfo.position, feverProTransform.position, blockFlyInfo.sprite, () =>
            {
                blockFlyInfo.onComplete?.Invoke();
            });
        }
    }

    private void FeverEnter()
    {
        isFever = true;
        // Blocks already on the board speed up at once. Blocks created later pick up the fever
        // multiplier in CreateBlock.
        blocks.ForEach(x => x.SetGravityScale(GameData.gravityScale * Singleton<GameplayRules>.Instance.FeverSpeed));
        if (isGameReady)
        {
            SoundManager.StopLevelMusic();
            SoundManager.EnterFeverSound();
            SoundManager.PlayFeverMusic();
        }
    }

    private void FeverExit()
    {
        isFever = false;
        // Brings every board block back to plain gravity. CreateBlock reads isFever, so new blocks
        // follow the same rule.
        blocks.ForEach(x => x.SetGravityScale(GameData.gravityScale));
        if (isGameReady)
        {
            SoundManager.PlayLevelMusic();
        }
        else
        {
            SoundManager.StopFeverMusic();
        }
    }

    #endregion

    #region Block Operations

    //Preload a few blocks to slash down the animation occurred before start.
    private void PreloadBlocks()
    {
        StartCoroutine(AsyncLoadBlocks());
    }

    private IEnumerator AsyncLoadBlocks()
    {
        // Makes the same 45 blocks that OnGameReady asks for, so the first GenerateBlocks call can
        // take them all from the pool instead of instantiating.
        for (int i = 0; i < 45; i++)
        {
            // Stops early once the game is ready. From then on CreateBlock instantiates whatever
            // the pool lacks.
            if (isGameReady)
                yield break;

            // Waits one frame before every fifth instantiation (i = 4, 9, 14 and so on), which
            // spreads the 45 instantiations over nine frames.
            if (i % 5 == 4)
                yield return null;
            var block = Instantiate(blockPrefab, transform);
            // Pooled blocks stay inactive until CreateBlock pops them and calls Reuse.
            block.gameObject.SetActive(false);
            reusableBlocks.Push(block);
        }
    }

    //Generate several blocks
    //01_Color, 02_Position, 03_Move up and down
    /// <summary>
    /// Generates the blocks.
    /// </summary>
    /// <param name="count">how many block will generate.</param>
    /// <param name="genBubblesCount">number of slots taken from count and left to bubbles</param>
    /// <param name="isGenKey">if set to <c>true</c> 允许产生关键序列.</param>
    private void GenerateBlocks(int count, int genBubblesCount, bool isGenKey)
    {
        // Blocks appear above the visible board and fall in under physics.
        float initHeight = 8;
        // Slots counted in genBubblesCount are not created here. After a bubble-producing chain,
        // the last chain block is turned into a bubble by GenBubblesOnReach7, so a chain of 8 is
        // refilled with only 7 new blocks.
        count -= genBubblesCount;

        for (int i = 0; i < count; ++i)
        {
            float xPos = UnityEngine.Random.Range(-3.5f, 3.5f);
            // This is the int overload, so the maximum is excluded. For count 45 the offset is 0
            // to 11, which puts blocks at heights 8 to 19 and spreads a large refill vertically.
            float yPos = UnityEngine.Random.Range(0, count / 4 + 1) + initHeight;

            int characterIndex = UnityEngine.Random.Range(0, characters.Count);
            // In the first three games the weighted firstGamesWeights row picks the index in place of
            // a uniform choice.
            if (totalGameNum < 3)
                characterIndex = GetRandomCharacterIndex(totalGameNum);

            var blockID = characters[characterIndex].ID;
            // The key slot is the middle index, count / 2 (22 when count is 45), or index 0 for a
            // single block. When keys are allowed and fewer than maxKeyCount have been given out,
            // that block's id becomes -1.
            if (i == (count > 1 ? count / 2 : 0))
            {
                blockID = isGenKey && currentKeyCount < maxKeyCount ? -1 : blockID;
                // The counter grows whenever isGenKey is true, even once the cap has been reached
                // and the slot kept its normal id.
                currentKeyCount = isGenKey ? currentKeyCount + 1 : currentKeyCount;
            }

            // A big block appears only when the running total crosses bigBlockOrder exactly.
            // generatedBlockCount must therefore be updated after the loop, and not inside it.
            var isBigBlock = generatedBlockCount + i == bigBlockOrder;
            NewBlockAtPos(blockID, isBigBlock, new Vector2(xPos, yPos), BubbleType.Normal);
        }

        // Only the blocks actually created are counted, so bubble slots do not move the big block
        // trigger.
        generatedBlockCount += count;
    }

    private void NewBlockAtPos(int blockId, bool isBigBlock, Vector2 pos, BubbleType bubbleType = BubbleType.Normal)
    {
        Block newBlock = CreateBlock(blockId, isBigBlock, bubbleType);
        SetBlockContent(newBlock, blockId, isBigBlock, pos, bubbleType);
    }

    private void SetBlockContent(Block block, int blockId, bool isBigBlock, Vector2 pos, BubbleType bubbleType = BubbleType.Normal, bool isFadeIn = false)
    {
        block.transform.localPosition = pos;
        // Every placement goes through here and adds the block to blocks. A block that is already
        // in the list has to be removed first, as SkillGenMummy does, or it would appear twice.
        block.SetContent(blockId, GetCharacter(blockId), ScoreManager.Instance.IsTsumBlock(blockId), isBigBlock, isFadeIn);
        // Id 0 marks a bubble. Only bubbles get a bubble type applied, and CreateBlock sets
        // BubbleType on the same condition.
        if (blockId == 0)
        {
            block.SetBubble(bubbleType);
        }
        blocks.Add(block);
    }

    private void ReuseBlock(Block block, int blockId, bool isBigBlock, Vector2 pos, BubbleType bubbleType = BubbleType.Normal)
    {
        // Used for a block that stays in the scene, such as a chain block turned into a bubble.
        // Unlike NewBlockAtPos it skips CreateBlock and fades the new content in.
        SetBlockContent(block, blockId, isBigBlock, pos, bubbleType, true);
    }

    //Get picture and list form book by blockId
    private Character GetCharacter(int id)
    {
        // Returns null when no character in the session has this id.
        return characters.FirstOrDefault(x => x.ID == id);
    }

    private Block CreateBlock(int blockId, bool isBigBlock, BubbleType bubbleType = BubbleType.Normal)
    {
        Block newBlock = null;
        // Takes a block from the pool when one is available and otherwise instantiates a new one
        // under this transform. Either way the block gets the current gravity below.
        if (reusableBlocks.Count > 0)
        {
            newBlock = reusableBlocks.Pop();
            newBlock.Reuse();
        }
        else
        {
            newBlock = Instantiate(blockPrefab, transform);
        }
        float gravityScale = GameData.gravityScale;
        // During fever, gravity is multiplied by FeverSpeed so that new blocks fall at the same
        // rate as the ones FeverEnter already sped up.
        if (isFever)
        {
            gravityScale *= Singleton<GameplayRules>.Instance.FeverSpeed;
        }
        newBlock.SetGravityScale(gravityScale);
        if (blockId == 0)
        {
            newBlock.BubbleType = bubbleType;
        }
        return newBlock;
    }

    #endregion

    #region Block selected and Connecting

    void OnTouchBegan()
    {
        // Block receive touch event
        HidePossibleHint();
    }
    
    //Return a block list matched with the previous block.
    void OnTouchBlock(Block block, Block lastBlock)
    {
        // Touching the second-to-last chain block means the finger moved back, so the last block
        // is removed. This lets the player undo one step at a time.
        var lastSecondBlock = GetLastSecondBlock();
        //If touching on the second-to-last item in the list, remove the last block from the list
        if (lastSecondBlock == block)
        {
            // A UnityEngine.Object in a bool test is false when it is null or destroyed, so a
            // missing last block is skipped.
            if (lastBlock)
            {
                lastBlock.DetectFinger(false);
            }
            var item = connectingBlocks.Last();
            connectingBlocks.RemoveAt(connectingBlocks.Count - 1);
            item.ClearSelection();

            connectionText.ShowCount(block.transform.position, connectingBlocks.Count);
            // A bubble does not get the finger highlight back when the finger returns to it.
            if (!block.IsBubble)
                block.DetectFinger(true);

        }
        //If it's a new item, add it
        else if (IsPossibleBlock(block))
        {
            if (lastBlock)
            {
                lastBlock.DetectFinger(false);
            }
            if (connectingBlocks.Count > 0)
            {
                connectingBlocks[connectingBlocks.Count - 1].DetectFinger(false);
            }
            connectingBlocks.Add(block);
            block.DetectFinger(true, block.IsBubble);

            // The point marker shows from the fourth block on, once the chain is longer than the
            // three needed to explode.
            block.ShowPoint(connectingBlocks.Count > 3);
            connectionText.ShowCount(block.transform.position, connectingBlocks.Count);
        }

        // Refreshes in this order: line, candidates, bubble ring, colours. BubbleSelect inside
        // CheckBubble has to overwrite possibleBlocks after UpdatePossibleBlocks has run, and
        // ChangeBlockColors then highlights whichever set is left.
        UpdateConnectBlock();
        UpdatePossibleBlocks();
        CheckBubble(block);
        ChangeBlockColors();
    }

    void Update()
    {
        if (isGameOver) return;
        if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
        {
            HidePossibleHint();
        }
        // The idle hint timer only advances while there are no touches.
        if (Input.touchCount > 0)
        {
            UpdateConnectBlock();
        }
        else
        {
            CheckHint();
        }
        // Blocks keep moving under physics, so the candidates are recomputed every 0.2 seconds
        // while a chain is held. Chains that start from a bubble are skipped so that
        // BubbleSelect's blast set is not replaced.
        if (connectingBlocks.Count > 0 && !connectingBlocks.First().IsBubble)
        {
            timeSinceLastUpdateBlocks += Time.deltaTime;
            if (timeSinceLastUpdateBlocks > 0.2f)
            {
                UpdatePossibleBlocks();
                ChangeBlockColors();
            }
        }
    }

    private void CheckHint()
    {
        // The timer only advances after game ready and while no hint is showing. Touches reset it
        // to 0 through HidePossibleHint.
        if (!isHint && isGameReady)
        {
            timeSinceLastUpdateHint += Time.deltaTime;
        }
        if (timeSinceLastUpdateHint >= waitShowHintTime)
        {
            timeSinceLastUpdateHint = 0;
            ShowPossibleHint();
        }
    }

    //If the block to be stringed in the first time is not a bubble, the bubble circle will be hidden.
    //If the first block is a bubble, the blocks circle will be visible.
    private void CheckBubble(Block block)
    {
        // Only acts on the first block of a chain. A bubble can never gain a second block, because
        // UpdatePossibleBlocks only looks for non-bubble blocks with the bubble's id.
        if (connectingBlocks.Count == 1)
        {
            var first = connectingBlocks.First();
            if (!block.IsBubble)
            {
                BubbleRing.Hide();
            }
            else
            {
                if (first.IsBubble)
                {
                    BubbleSelect(first);
                }
            }
        }
    }

    private void BubbleSelect(Block first)
    {
        // For a bubble, the candidates are the blocks inside its blast radius rather than
        // same-character neighbours. Those are highlighted and the ring is shown around the
        // bubble.
        possibleBlocks.Clear();
        possibleBlocks.AddRange(GetExplosionBlocks(first));
        possibleBlocks.ForEach(x => x.SetConnectable(true));
        BubbleRing.Show(first.transform);
    }

    private Block GetLastSecondBlock()
    {
        // Null when the chain has fewer than two blocks. FingerTouch uses it through
        // GetLastSecondBlock to allow backtracking.
        return connectingBlocks != null && connectingBlocks.Count > 1 ? connectingBlocks[connectingBlocks.Count - 2] : null;
    }

    //Exploded when mouse releasing
    void OnTouchRelease()
    {
        if (isGameOver) return;
        // Colours are reset before Explode because ResetBlockColors goes through connectingBlocks,
        // and Explode empties it. The final UpdateConnectBlock then draws the now-empty chain,
        // which removes the line.
        connectionText.Hide();
        ResetBlockColors();
        Explode();

        possibleBlocks.Clear();
        possibleNextBlocks.Clear();
        BubbleRing.Hide();
        UpdateConnectBlock();
    }

    #endregion

    #region Block Util

    public bool IsPossibleBlock(Block block)
    {
        // An empty chain can start on any board block. After that only possibleNextBlocks, the
        // direct neighbours of the last block, can be added.
        return (connectingBlocks.Count == 0 && blocks.Contains(block)) || possibleNextBlocks.Contains(block);
    }

    public bool IsTouchableBlock(Block block)
    {
        // The second-to-last block is touchable as well so that backtracking in OnTouchBlock can
        // happen.
        return IsPossibleBlock(block) || GetLastSecondBlock() == block;
    }

    #endregion

    #region Selected blocks highlight

    //Put the selected blocks in a list and cross the light
    private void ChangeBlockColors()
    {
        foreach (var b in connectingBlocks)
        {
            // Chain blocks lose their cover, and every block in the reachable cluster is marked
            // connectable.
            b.coverRenderer.gameObject.SetActive(false);
        }

        foreach(var f in possibleBlocks)
        {
            f.SetConnectable(true);
        }
    }

    //Restore the block in the current list to its default color and cross out the mask picture
    private void ResetBlockColors()
    {
        // Undoes each visual state that OnTouchBlock and ChangeBlockColors set on chain and
        // candidate blocks.
        foreach (var b in connectingBlocks)
        {
            b.DetectFinger(false);
            b.HidePoint();
            b.CoinDisable();
            b.coverRenderer.gameObject.SetActive(false);
        }

        foreach (var b in possibleBlocks)
        {
            b.coverRenderer.gameObject.SetActive(false);
        }
    }

    //Calculate other blocks connected to the previous block
    private List<Block> UpdatePossibleBlocks()
    {
        // Clears the old highlight before rebuilding. If the chain is empty it returns null and
        // both lists stay empty.
        possibleBlocks.ForEach(x => x.SetConnectable(false));
        possibleBlocks.Clear();
        possibleNextBlocks.Clear();
        if (connectingBlocks.Count == 0) return null;

        Block currentBlock = connectingBlocks.Last();
        // Candidates are non-bubble blocks with the same id as the last chain block and not
        // already in the chain. MatchPossibleBlock removes each match from this list, so every
        // block is found at most once.
        List<Block> collection = blocks.FindAll(x => x.BlockId == currentBlock.BlockId && !x.IsBubble && !connectingBlocks.Contains(x));
        var valPossibleBlock = MatchPossibleBlock(currentBlock, collection);
        if (valPossibleBlock != null)
        {
            // Direct neighbours of the last block are the only ones that can be touched next. They
            // are also the first layer of the wider cluster.
            possibleNextBlocks.AddRange(valPossibleBlock);
            possibleBlocks.AddRange(valPossibleBlock);
        }

        // Add next iteration of blocks
        for (int i = 0; i < possibleBlocks.Count; i++)
        {
            var block = possibleBlocks[i];
            valPossibleBlock = MatchPossibleBlock(block, collection);
            if (valPossibleBlock != null)
            {
                possibleBlocks.AddRange(valPossibleBlock);
            }
        }
        // Resets the 0.2 second refresh timer in Update.
        timeSinceLastUpdateBlocks = 0;
        return possibleBlocks.Clone();
    }

    private List<Block> MatchPossibleBlock(Block currentBlock, List<Block> blocksToCheck)
    {
        List<Block> possibleBlocks = null;
        // Walks backwards so that RemoveAt(i) does not shift the items still to be checked.
        for (int i = blocksToCheck.Count - 1; i >= 0; --i)
        {
            var currentBlockToCheck = blocksToCheck[i];
            if (currentBlockToCheck == currentBlock)
            {
                continue;
            }
            if (currentBlock.CanConnectTo(currentBlockToCheck))
            {
                if (possibleBlocks == null)
                {
                    possibleBlocks = new List<Block>();
                }
                possibleBlocks.Add(currentBlockToCheck);
                blocksToCheck.RemoveAt(i);
            }
            continue;
        }
        // Null rather than an empty list when nothing connects. Callers check for null before
        // AddRange.
        return possibleBlocks;
    }

    //Get the block which could be destroyed when a bubble exploded 检测爆炸范围
    private List<Block> GetExplosionBlocks(Block currentBlock)
    {
        float radius = 1.5600001f;
        List<Block> result = new List<Block>();

        //Check all blocks within the radius of the bubble
        Collider2D[] colls = Physics2D.OverlapCircleAll(currentBlock.transform.position, radius);
        // Any collider inside the radius counts, but only non-bubble blocks other than the centre
        // that are not already exploding are returned. Other bubbles are never pulled into the
        // blast.
        if (colls != null && colls.Length > 0)
        {
            foreach (var coll in colls)
            {
                var block = coll.gameObject.GetComponent<Block>();
                if (block && !block.IsBubble)
                {
                    if (currentBlock != block && !explodeBlocks.Contains(block))
                    {
                        result.Add(block);
                    }
                }
                
                Collider2D[] subColls = new Collider2D[10];
                coll.OverlapCollider(new ContactFilter2D(), subColls);
            }

        }
        return result;
    }

    //Draw Line Among Conneting Blocks
    private void UpdateConnectBlock()
    {
        if (isGameOver) return;
        // Nothing is redrawn while Time.timeScale is 0. With an empty chain an empty point array
        // is passed.
        if (Time.timeScale > 0)
        {
            Vector3[] points = new Vector3[connectingBlocks.Count];
            for (int i = 0; i < connectingBlocks.Count; i++)
            {
                points[i] = connectingBlocks[i].gameObject.transform.position;
            }
            LineDrawer.instance.Draw(points);
        }
    }

    // Match the strings above 3 can exploded     规则
    private void Explode()
    {
        // At least 3 blocks give a normal explosion, and a single bubble bursts with its
        // neighbours. One or two normal blocks are only dropped by the Clear below.
        if (connectingBlocks.Count == 0) return;
        if (connectingBlocks.Count >= 3)
        {
            DoExplode();
        }
        else if (connectingBlocks.Count == 1 && connectingBlocks.First().IsBubble)
        {
            var block = connectingBlocks.First();
            //Detect the bubble exploded blocks so that if hit the key block, new block set wouldn't become key again.
            var bubbleExplodeList = GetExplosionBlocks(block); //A little bigger than 1 blocks
            // The bubble stays first in connectingBlocks, which BubbleExplode and the score
            // position in DoExplode both depend on.
            if (bubbleExplodeList.Count > 0)
                connectingBlocks.AddRange(bubbleExplodeList);

            BubbleExplode(block);
        }
       
        connectingBlocks.Clear(); //Must first explode and then clear the connectingBlocks.
    }

    // Bubble Exploded	气泡块爆炸
    private void BubbleExplode(Block block)
    {
        // The animation gets the bubble's position, its type, and the total number of blocks in
        // the blast, bubble included.
        BubbleExplodAnim.Show(canvas, connectingBlocks.First().transform.position, block.BubbleType, null, connectingBlocks.Count);
        DoExplode(true);
        // Removing the bubble from bubbles is what lets FinalBubbleReward move on to the next
        // bubble.
        if (bubbles.Contains(block))
        {
            bubbles.Remove(block);
        }
    }

    // Explode 爆炸
    // isBubbleExplode 是否是气泡块爆炸
    // isSkillExplode 是否是技能爆炸
    // isFinalReward 是否是最终奖励气泡块爆炸
    private void DoExplode(bool isBubbleExplode = false, bool isSkillExplode = false, bool isFinalReward = false, bool isSilentExplode = false)
    {
        //Fill the explode list
        explodeBlocks.AddRange(connectingBlocks);
        // Works on a snapshot because callers clear connectingBlocks as soon as this returns,
        // while the animations still need the blocks.
        Block[] chainBlocks = connectingBlocks.ToArray();
        int explodeCount = chainBlocks.Length;
        // explodeCount is the number of blocks removed, and scoreCount is that number with 4 added
        // for each big block. A chain of 5 with one big block has explodeCount 5 and scoreCount 9.
        int scoreCount = explodeCount;

        // 得分计算
        foreach (var item in chainBlocks)
        {
            if (item.IsBigBlock)
            {
                //BigBlock equals to two blocks
                scoreCount += 4;
            }
        }
        // Whether gen bubble
        bool isGenBubble = scoreCount >= GameSession.CurrentSession.BubbleRequredTsumCount && !isBubbleExplode && !isFinalReward && !isSilentExplode;

        // dispose the key block
        for (int i = 0; i < chainBlocks.Length; i++)
        {
            var currentBlock = chainBlocks[i];
            Block nextBlock = null;
            if (i + 1 < chainBlocks.Length)
            {
                nextBlock = chainBlocks[i + 1];
            }
            // Each block is handed the next one in the chain. The last block gets null.
            currentBlock.PreExplode(nextBlock);

            //Explodes AudioEffect
            if (currentBlock.IsBubble)
            {
                SoundManager.BubbleExplodeSound(this);
            }
            // Removed from blocks at once so that touches, hints and skills ignore it while it
            // animates. It stays in explodeBlocks until OnExplodeComplete recycles it.
            blocks.Remove(currentBlock);
        }

        // 是否是技能爆炸
        if (isSkillExplode)
        {
            // For skill explosions the middle block and the last block swap positions. For a chain
            // of 5 that is index 2; for 4 it is index 1; for 1 it is the block itself, so nothing
            // changes.
            Transform middle = chainBlocks[(chainBlocks.Length + 1) / 2 - 1].transform;
            Vector3 newPosition = middle.position;
            middle.position = chainBlocks.Last().transform.position;
            chainBlocks.Last().transform.position = newPosition;
        }

        //Show the exploded anim, detect if generate bubble
        chainBlocks.First().Explode(canvas, coinText, OnExplodeComplete, chainBlocks, 0, explodeCount, scoreCount, isGenBubble, isBubbleExplode, 0, isFever, isSkillExplode, isSilentExplode);

        //The effect after explode
        if (scoreCount > 0)
        {
            float multipleScore = 1;
            if (isBubbleExplode)
            {
                // Only bubbles apply BubbleBonus. A Score bubble doubles the score through
                // multipleScore.
                BubbleBonus(chainBlocks.First(), out multipleScore);
            }
            ScoreManager.Instance.UpdateCombo();
            ScoreManager.Instance.UpdateSingleCount(scoreCount);
            int score = ScoreManager.Instance.GetScore(explodeBlocks, scoreCount, multipleScore);
            // Bubble scores appear at the bubble (index 0) and chain scores appear at the last
            // block dragged.
            int index = isBubbleExplode ? 0 : chainBlocks.Length - 1; // The position of switching
            if (isSilentExplode)
            {
                // A silent explosion shows no score animation. The score update runs 2 seconds
                // later instead.
                Timer.Schedule(2f, ScoreManager.Instance.UpdateScore(scoreCount, score), this);

                return;
            }
            Vector2 pos = chainBlocks[index].transform.position;
            PlayScoreAnim(score, scoreCount, pos, ScoreManager.Instance.UpdateScore(scoreCount, score), isBubbleExplode);
        }
    }

    private void OnExplodeComplete(Block block, Block[] chainBlocks, int index, int explodeCount, int scoreCount, bool isGenBubble, bool isBubbleExplode, bool isSkillExplode)
    {
        // With a bubble due, the last chain block (index explodeCount - 1) is not recycled. It
        // becomes the bubble, and the other blocks are recycled one step earlier, at index
        // explodeCount - 2.
        if (isBubbleExplode == false && isGenBubble && (index == explodeCount - 1))
        {
            //获得爆炸带来的额外奖励，可能会有50%、80%甚至更高的几率出现一个bubble
            GenBubblesOnReach7(scoreCount, block);
        }
        else if (index == explodeCount - 1 || (isBubbleExplode == false && isGenBubble && index == explodeCount - 2))
        {
            bool isGenKey = false;
            // Without a bubble every chain block is pooled. With one, all but the last are pooled.
            for (var i = 0; i < (!isGenBubble ? chainBlocks.Length : chainBlocks.Length - 1); ++i)
            {
                chainBlocks[i].gameObject.SetActive(false);
                reusableBlocks.Push(chainBlocks[i]);
                if (explodeBlocks.Contains(chainBlocks[i]))
                {
                    explodeBlocks.Remove(chainBlocks[i]);
                }
                // A key in the exploded chain allows the refill to place a new key, still limited
                // by maxKeyCount.
                if (chainBlocks[i].IsKey)
                {
                    isGenKey = true;
                }
            }
            if (isGenBubble && explodeBlocks.Contains(chainBlocks.Last()))
            {
                explodeBlocks.Remove(chainBlocks.Last());
            }
            // Refills the same number of blocks that exploded, minus one slot when the last block
            // became a bubble.
            GenerateBlocks(explodeCount, isGenBubble && !isBubbleExplode ? 1 : 0, isGenKey && currentKeyCount < maxKeyCount);
        }
    }
    
    // Show the text when exploded
    void PlayScoreAnim(int score, int scoreCount, Vector2 pos, Action onCompleted, bool isBubbleExplode)
    {
        Vector3 targetPos = scoreText.position;
        // During fever the score flies to the fever score display instead of the normal score
        // text.
        if (ScoreManager.Instance.GetScoreInfo().isFever)
        {
            targetPos = feverScoreText.position;
        }
        if (!isBubbleExplode)
        {
            CountFireworksAnim.Show(canvas, pos, scoreCount);
        }
        ScoreFireworksAnim.Show(canvas, pos, targetPos, scoreCount, score.ToString(), onCompleted);
    }

    #endregion

    #region GenBubble

    //Generate a bubble
    private int GenBubblesOnReach7(int count, Block block, TsumSkillContext tsumSkillContext = null)
    {
        // The bubble bonus item raises the count used for both probability lookups by one.
        if (GameSession.CurrentSession.BonusItems.HasBubbleBonus)
        {
            count++;
        }
        //大概率触发，新生成的block是一个bigBlock(双格)
        float probability = ProbabilityConfig.Instance.GetBigTsumProbability(count);

        int randomPercent = UnityEngine.Random.Range(0, 100);
        // A hit sets bigBlockOrder to generatedBlockCount + 1, so in the next GenerateBlocks call
        // the block at i == 1 becomes big, provided that call creates at least two blocks.
        if (randomPercent < probability)
        {
            bigBlockOrder = generatedBlockCount + 1;
        }
        var probabilityItem = ProbabilityConfig.Instance.GetConnectionProbability(count);
        var bubbleType = probabilityItem.BubbleType;
        // Bubbles made by a skill take their type from the skill context instead of the
        // probability table.
        if (tsumSkillContext != null)
        {
            bubbleType = tsumSkillContext.bubbleType;
        }

        // The bubble is only registered and re-skinned once the effect finishes. ReuseBlock gives
        // it id 0 and adds it back to blocks, which DoExplode had removed it from.
        block.ShowGenBubbleEffect(() =>
        {

            bubbles.Add(block);
            SoundManager.BubbleCreateSound(this);

            ScoreManager.Instance.UpdateBubbleCount();
            ReuseBlock(block, 0, false, block.transform.position, bubbleType);
        });

        // Always returns 1. The callers shown here do not use the result.
        return 1;
    }

    private void BubbleBonus(Block block, out float multipleScore)
    {
        //1利用这消除的类型屏幕上产生泡泡的时间增加
        switch (block.BubbleType)
        {
            case BubbleType.Time:
                if (!isGameOver)
                {
                    // Time bubbles add 2 to the game clock, but only while the game is still
                    // running.
                    GameEvents.GameAddTime.Invoke(2);
                }
                break;

            //2给于更多的EXP
            case BubbleType.Exp:
                ScoreManager.Instance.AddBubbleExp();
                break;

            //3给于更多的金币
            case BubbleType.Coin:
                block.ShowCoinFireworks(10, block, canvas, coinText.position, ScoreManager.Instance.AddCoins(10));
                break;

            //4得分为之前的2倍
            case BubbleType.Score:
                // Returns straight away so the fallback below does not overwrite the doubled
                // multiplier.
                multipleScore = 2;
                return;
        }

        // Every bubble type except Score leaves the score unchanged.
        multipleScore = 1;
    }

    #endregion

    #region Refresh button
    // Stage clear button	阶段清除按钮
    public void RefreshBlockPos()
    {
        if (isGameOver) return;
        // The refresh areas are switched on for 0.2 seconds while every block gets an impulse.
        // Gravity is then put back according to fever, so the fever multiplier is not lost after a
        // shake.
        foreach (var item in refreshArea)
        {
            item.SetActive(true);
        }
        blocks.ForEach(x => x.SetRigibodyForce(force));
        Timer.Schedule(0.2f, () =>
        {
            if (isFever)
            {
                blocks.ForEach(x => x.SetGravityScale(GameData.gravityScale * Singleton<GameplayRules>.Instance.FeverSpeed));
            }
            else
            {
                blocks.ForEach(x => x.SetGravityScale(GameData.gravityScale));
            }
            foreach (var item in refreshArea)
            {
                item.SetActive(false);
            }
        }, this);
        UserBehavior.Instance.PlayShuffle();
    }

    #endregion

    #region Skill
    private void AddConnectBlockEvent(Block block, TsumSkillType tsumSkillType, TsumSkillContext tsumSkillContext)
    {
        switch (tsumSkillType)
        {
            // Explode blocks	爆炸技能
            case TsumSkillType.Explode:
                // Each skill type filters out blocks that are exploding, bubbles, already in
                // explodeBlocks or already in the chain. GenBubble, GenFriend and GenMummy also
                // exclude big blocks and keys.
                if (!block.IsExplode && !block.IsBubble && !explodeBlocks.Contains(block) && !connectingBlocks.Contains(block))
                {
                    connectingBlocks.Add(block);
                    block.SetConnectable(true);
                    block.SetSkillSorting(connectingBlocks.Count > 3);
                }
                break;

            // GenBubble skill	生产气泡块技能
            case TsumSkillType.GenBubble:
                if (!block.IsExplode && !block.IsBubble && !block.IsBigBlock && !explodeBlocks.Contains(block) && !connectingBlocks.Contains(block) && !block.IsKey)
                {
                    connectingBlocks.Add(block);
                    block.SetConnectable(true);
                    block.SetSkillSorting(connectingBlocks.Count > 3);
                }
                break;

            // GenFriend	诱导释放技能
            case TsumSkillType.GenFriend:
                // GenFriend also skips blocks that already have the context's block id or friend
                // block id.
                if (!block.IsExplode && !block.IsBubble && !block.IsBigBlock && !explodeBlocks.Contains(block) && !connectingBlocks.Contains(block) && !block.IsKey &&
                    tsumSkillContext != null && block.BlockId != tsumSkillContext.blockId && block.BlockId != tsumSkillContext.friendBlockId)
                {
                    connectingBlocks.Add(block);
                    block.SetConnectable(true);
                    block.SetSkillSorting(connectingBlocks.Count > 3);
                }
                break;

            // GenMummy	木乃伊变形技能
            case TsumSkillType.GenMummy:
                if (!block.IsExplode && !block.IsBubble && !block.IsBigBlock && !explodeBlocks.Contains(block) && !connectingBlocks.Contains(block) && !block.IsKey &&
                    tsumSkillContext != null)
                {
                    connectingBlocks.Add(block);
                    // Records the area index and position that SkillGenMummy later groups blocks
                    // by.
                    block.SetScanInfo(tsumSkillContext.areaIndex, tsumSkillContext.position);
                    block.SetConnectable(true);
                    block.SetSkillSorting(connectingBlocks.Count > 3);
                }
                break;

            // GenDolley 扫除木乃伊技能
            case TsumSkillType.GenDolley:
                // GenDolley adds no blocks here. It only stores a position for SkillGenDolley.
                if (tsumSkillContext != null)
                {
                    if (skillPositions == null)
                    {
                        skillPositions = new List<Vector2>();
                    }
                    skillPositions.Add(tsumSkillContext.position);
                }
                break;

            default:
                break;
        }
    }

    private void AddRandomBlockEvent(int count, TsumSkillType tsumSkillType, TsumSkillContext tsumSkillContext)
    {
        List<int> validBlockIndexs = new List<int>();
        switch (tsumSkillType)
        {
            // Explode	爆炸技能
            case TsumSkillType.Explode:
                // These index lists point into blocks. They are used immediately below, before
                // anything can change that list.
                for (int i = 0; i < blocks.Count; i++)
                {
                    var block = blocks[i];
                    if (!block.IsExplode && !block.IsBubble && !explodeBlocks.Contains(block) && !connectingBlocks.Contains(block))
                    {
                        validBlockIndexs.Add(i);
                    }
                }
                break;

            // GenBubble skill	生产气泡块技能
            case TsumSkillType.GenBubble:
                for (int i = 0; i < blocks.Count; i++)
                {
                    var block = blocks[i];
                    if (!block.IsExplode && !block.IsBubble && !block.IsBigBlock && !explodeBlocks.Contains(block) && !connectingBlocks.Contains(block) && !block.IsKey)
                    {
                        validBlockIndexs.Add(i);
                    }
                }
                break;

            // GenFriend	鸟叫技能
            case TsumSkillType.GenFriend:
                for (int i = 0; i < blocks.Count; i++)
                {
                    var block = blocks[i];
                    if (!block.IsExplode && !block.IsBubble && !block.IsBigBlock && !explodeBlocks.Contains(block) && !connectingBlocks.Contains(block) && !block.IsKey &&
                        tsumSkillContext != null && block.BlockId != tsumSkillContext.blockId && block.BlockId != tsumSkillContext.friendBlockId)
                    {
                        validBlockIndexs.Add(i);
                    }
                }
                break;

            default:
                break;
        }
        //随机排序
        validBlockIndexs.Shuffle();

        for (int i = 0; i < count && i < validBlockIndexs.Count; i++)
        {
            var block = blocks[validBlockIndexs[i]];
            connectingBlocks.Add(block);
            block.SetConnectable(true);
            block.SetSkillSorting(connectingBlocks.Count > 3);
        }
    }

    private void SkillExecuteEvent(TsumSkillType tsumSkillType, TsumSkillContext tsumSkillContext)
    {
        switch (tsumSkillType)
        {
            // Explode	爆炸技能
            case TsumSkillType.Explode:
                SkillExplode();
                break;

            // GenBubble skill	生产气泡块技能
            case TsumSkillType.GenBubble:
                SkillGenBubble(tsumSkillContext);
                break;

            // GenFriend	诱导释放技能
            case TsumSkillType.GenFriend:
                SkillGenFriend(tsumSkillContext);
                break;

            // GenMummy	木乃伊变形技能
            case TsumSkillType.GenMummy:
                SkillGenMummy(tsumSkillContext);
                break;

            // GenDolley 扫除木乃伊技能
            case TsumSkillType.GenDolley:
                SkillGenDolley();
                break;

            default:
                break;
        }
    }


    private void SkillExplode()
    {
        if (connectingBlocks.Count > 0)
        {
            // Runs the shared explosion with the skill flag. Sorting is reset and the chain
            // cleared only after DoExplode has copied the chain into its snapshot.
            DoExplode(false, true);
            connectingBlocks.ForEach(x => x.ResetSorting());
            connectingBlocks.Clear();
        }
    }

    private void SkillGenBubble(TsumSkillContext tsumSkillContext)
    {
        if (connectingBlocks.Count > 0)
        {
            foreach (var block in connectingBlocks)
            {
                block.SkillReset();
                // Each chain block becomes a bubble in its own right, and the whole chain size is
                // used as the count for the probability lookups.
                GenBubblesOnReach7(connectingBlocks.Count, block, tsumSkillContext);
            }
            connectingBlocks.Clear();
        }
    }

    private void SkillGenFriend(TsumSkillContext tsumSkillContext)
    {
        if (tsumSkillContext == null)
        {
            return;
        }
        if (connectingBlocks.Count > 0)
        {
            foreach (var block in connectingBlocks)
            {
                block.SkillReset();
                var friendBlockId = tsumSkillContext.friendBlockId;
                // Changes the character in place and keeps the big flag. The block is not passed
                // through SetBlockContent, so it is not added to blocks a second time.
                block.SetContent(friendBlockId, GetCharacter(friendBlockId), ScoreManager.Instance.IsTsumBlock(friendBlockId), block.IsBigBlock);
            }
            connectingBlocks.Clear();
        }
    }

    private void SkillGenMummy(TsumSkillContext tsumSkillContext)
    {
        if (connectingBlocks.Count > 0)
        {
            //按索引扫描位分组
            var blocksByArea = new Dictionary<int, List<Block>>();
            foreach (var block in connectingBlocks)
            {
                List<Block> saveBlocks;
                if (blocksByArea.ContainsKey(block.areaIndex))
                {
                    saveBlocks = blocksByArea[block.areaIndex];
                }
                else
                {
                    saveBlocks = new List<Block>();
                    blocksByArea.Add(block.areaIndex, saveBlocks);
                }
                saveBlocks.Add(block);
            }

            foreach (var area in blocksByArea)
            {
                var areaBlocks = area.Value;
                List<BlockFlyInfo> list = new List<BlockFlyInfo>();
                foreach (var block in areaBlocks)
                {
                    list.Add(block.GetGenMummyBlockFlyInfo());
                }

                // The kept block leaves the chain before DoExplode, so it survives while the rest
                // of its group explodes silently. A chain of 7 split 4 and 3 across two areas
                // leaves 2 big blocks and explodes 5.
                var keptBlock = areaBlocks[0];
                connectingBlocks.Remove(keptBlock);
                keptBlock.SkillReset();
                keptBlock.ShowGenMummyEffect(list, () =>
                {
                    // The block is removed first because SetBlockContent adds it to blocks again.
                    // This re-adds it as a big block with the context's block id.
                    this.blocks.Remove(keptBlock);
                    SetBlockContent(keptBlock, tsumSkillContext.blockId, true, keptBlock.transform.position, BubbleType.Normal, true);
                    keptBlock.UpdateGenMummySprite(tsumSkillContext);
                });

            }


            // Silent explosion: no new bubble and no score animation, and the score is applied 2
            // seconds later.
            DoExplode(false, true, false, true);
            connectingBlocks.ForEach(x => x.ResetSorting());
            connectingBlocks.Clear();
        }
    }

    private void SkillGenDolley()
    {
        if (skillPositions.Count > 0)
        {

            for (int i = 0; i < skillPositions.Count; i++)
            {
                // tempPos is a fresh local on each pass, so every delayed callback keeps its own
                // position. That is also why clearing skillPositions after the loop does not
                // affect the callbacks.
                Vector2 tempPos = skillPositions[i];
                // The effects are staggered by 0.2 seconds of real time. Each one adds the blocks
                // it returns and runs its own SkillExplode.
                Timer.ScheduleRealtime(0.2f * i, () =>
                {
                    DolleyGhostEffect.Show(this.transform, tempPos, (list) =>
                    {
                        if (list != null && list.Count > 0)
                        {
                            foreach (var block in list)
                            {
                                if (!block.IsExplode && !block.IsBubble && !explodeBlocks.Contains(block) && !connectingBlocks.Contains(block))
                                {
                                    connectingBlocks.Add(block);
                                    block.SetConnectable(true);
                                    block.SetSkillSorting(connectingBlocks.Count > 3);
                                }
                            }
                            SkillExplode();
                        }
                    });
                }, this);
            }
            skillPositions.Clear();
        }
    }

    #endregion

    #region FinalSkillReward 最终爆炸奖励

    private void FinalBubbleReward(Action onComplete)
    {
        if (bubbles.Count > 0)
        {
            // Handles one bubble at a time, the first in the list, and then calls itself again.
            // The chain ends when BubbleExplode has removed every bubble, and then onComplete
            // runs.
            var block = bubbles[0];

            // Detect the bubble exploded blocks
            var list = GetExplosionBlocks(block); //A little bigger than 1 blocks
            // The bubble goes first and its blast neighbours follow, which matches the chain a
            // player builds by tapping a lone bubble.
            AddToConnectList(list, block);
            BubbleRing.Show(block.transform);
            block.SetSkillSorting(false);
            // Waits 1 second with the ring visible before bursting, and another 1.5 seconds before
            // the next bubble.
            Timer.Schedule(1f, () =>
            {
                if (connectingBlocks.Count > 0)
                {
                    BubbleExplode(block);
                    connectingBlocks.Clear();
                }
                BubbleRing.Hide();
                Timer.Schedule(1.5f, () =>
                {
                    FinalBubbleReward(onComplete);
                }, this);
            }, this);
        }
        else
        {
            onComplete?.Invoke();
        }
    }

    /// <summary>
    /// 最终技能奖励
    /// </summary>
    /// <param name="finalRewardInfo"></param>
    private void FinalSkillReward(FinalRewardInfo finalRewardInfo)
    {
        //先进行奖励飞出动画
        MonoSingleton<TsumAssetManager>.Instance.TryGetValue(finalRewardInfo.scoreInfo.blockId, out var tsumAssetData);
        // When that animation completes, the selection dialog is shown with the board's
        // characters. The chosen id comes back through the FinalSkillReward(int, Action) overload.
        finalRewardInfo.moveToSelect?.Invoke(tsumAssetData.sprite, () =>
        {
            //弹出选择框
            finalRewardInfo.selectBlock?.Invoke(characters, FinalSkillReward);
        });

    }

    private void FinalSkillReward(int id, Action onComplete)
    {
        //爆炸所有
        var matchBlocks = blocks.FindAll(x => x.BlockId == id);
        AddToConnectList(matchBlocks);
        Timer.Schedule(1f, () =>
        {
            if (connectingBlocks.Count > 0)
            {
                // The final-reward flag stops this explosion from making a bubble. onComplete runs
                // 2 seconds after the explosion.
                DoExplode(false, false, true);
            }
            Timer.Schedule(2f, () =>
            {
                onComplete?.Invoke();
            }, this);
        }, this);
    }

    private void AddToConnectList(List<Block> blocks, Block block = null)
    {
        // Replaces the chain outright. The optional lead block goes first, and blocks from the
        // fourth one on get the raised skill sorting.
        connectingBlocks.Clear();
        if (null != block)
        {
            connectingBlocks.Add(block);
        }
        connectingBlocks.AddRange(blocks);

        for (int i = 0; i < connectingBlocks.Count; i++)
        {
            connectingBlocks[i].SetSkillSorting(i >= 3);
        }
    }
    #endregion

    #region Selecte possible

    private void ShowPossibleHint()
    {
        isHint = true;
        // Hides the previous hint before a new one is picked.
        hintBlocks.ForEach(x => x.HideHintAnimation());

        // Works on a separate list because SelectPossibleLine removes failed candidates from it,
        // and those removals must not change blocks.
        var blocks = new List<Block>();
        blocks.AddRange(this.blocks);

        SelectPossibleLine(blocks);
    }

    //Make sure that the vertical is greater than the existing block   从所有可连接块列表中，找出连线数量大于3条线
    private void SelectPossibleLine(List<Block> possibleHint)
    {
        Block firstBlock = possibleHint.RandomValue();

        // Borrows connectingBlocks with a single block so that UpdatePossibleBlocks can be reused
        // to find that block's whole cluster. The lists are cleared again at the end.
        connectingBlocks.Clear();
        connectingBlocks.Add(firstBlock);
        hintBlocks = UpdatePossibleBlocks();
        hintBlocks.Add(firstBlock);
        // A hint is only shown for 3 or more blocks, which is the minimum Explode accepts. A
        // bubble picked here finds no cluster and is dropped.
        if (hintBlocks.Count > 2)
        {
            hintBlocks.ForEach(x => x.ShowHintAnimation());
        }
        else
        {
            // Drops the whole failed cluster so it is not picked again, and retries while more
            // than 2 candidates are left.
            hintBlocks.ForEach(x => possibleHint.Remove(x));
            if (possibleHint.Count > 2)
            {
                SelectPossibleLine(possibleHint);
            }
        }
        connectingBlocks.Clear();
        possibleBlocks.Clear();
        possibleNextBlocks.Clear();
    }

    private void HidePossibleHint()
    {
        timeSinceLastUpdateHint = 0;
        // Resets the idle timer and hides the current hint.
        hintBlocks.ForEach(x => x.HideHintAnimation());
        isHint = false;
    }
    #endregion

    #region Glocal Block

    public int GetRandomCharacterIndex(int row)
    {
        float totalPro = 0;
        // With fewer than 5 characters only the first characters.Count weights are used. Row 0
        // with 3 characters has a total of 3.
        int length = Mathf.Min(firstGamesWeights.GetLength(1), characters.Count);
        for (int i = 0; i < length; i++)
        {
            totalPro += firstGamesWeights[row, i];
        }
        // The float overload includes the maximum. In row 0 with 5 characters the total is 4.3,
        // and a draw of 3.5 crosses the running sum at 4, which is index 3.
        float randomPro = UnityEngine.Random.Range(0, totalPro);
        totalPro = 0;
        for (int i = 0; i < length; i++)
        {
            totalPro += firstGamesWeights[row, i];
            if (totalPro > randomPro)
            {
                return i;
            }
        }
        // Reached only when the draw equals the total exactly, because no running sum can then be
        // greater than it.
        return 0;
    }

    #endregion
}
