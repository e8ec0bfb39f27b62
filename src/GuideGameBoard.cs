/*
 * Runs a scripted tutorial on a board of falling pieces that the player links by dragging across
 * pieces with the same id. Start loads the saved guide step, builds the shared lists and hooks the
 * FingerTouch callbacks. Touches grow or shrink connectingBlocks, and each release goes to
 * Explode, which checks the chain against the current step: exactly 3 pieces, then exactly 7, then
 * a bubble, then a skill. DoExplode takes the chain off the board, and OnExplodeComplete puts the
 * pieces back in the pool, spawns the next step's pieces and saves progress. A skill fills the
 * chain through events, and SkillExecuteEvent then ends the tutorial by raising GuideGameOver.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GuideGameBoard : MonoBehaviour
{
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
    [SerializeField]
    private Sprite[] guideSprite;
    [SerializeField]
    private GuidePanel guidePanel;

    /// <summary>
    /// Taken from the current session; GetCharacter looks pieces up in it by id.
    /// </summary>
    private List<Character> characters;
    /// <summary>
    /// Pieces still on the board. DoExplode removes them, and SetBlockContent adds new or reused
    /// pieces back.
    /// </summary>
    private List<Block> blocks;
    /// <summary>
    /// Pool of exploded pieces. OnExplodeComplete deactivates and pushes them, and CreateBlock pops
    /// one before it instantiates a new piece.
    /// </summary>
    private Stack<Block> reusableBlocks;
    /// <summary>
    /// The current chain in touch order. Skill events fill it directly, and Explode or the skill
    /// handlers clear it.
    /// </summary>
    private List<Block> connectingBlocks;
    /// <summary>
    /// Every same-id piece that the chain can still reach through other pieces. It is highlighted
    /// as connectable, and for a bubble it is the set of pieces in the blast radius.
    /// </summary>
    private List<Block> possibleBlocks;
    /// <summary>
    /// Only the pieces linkable directly to the last piece in the chain. IsPossibleBlock accepts
    /// only these as the next step.
    /// </summary>
    private List<Block> possibleNextBlocks;
    /// <summary>
    /// Pieces whose explode animation is running. Bubble blasts and skills skip them until
    /// OnExplodeComplete removes them.
    /// </summary>
    private List<Block> explodeBlocks;
    private List<Block> bubbles;
    /// <summary>
    /// Time since UpdatePossibleBlocks last ran. Update recomputes the hints once it passes 0.2
    /// seconds.
    /// </summary>
    private float timeSinceLastUpdateBlocks;
    private FingerTouch fingerTouch;
    /// <summary>
    /// Running count of pieces made by GenerateBlocks; FirstStep and SecondStep don't add to it.
    /// </summary>
    private int generatedBlockCount;
    /// <summary>
    /// The value of the running count at which GenerateBlocks makes its one big piece.
    /// </summary>
    private int bigBlockOrder;
    /// <summary>
    /// When true, new and shuffled pieces fall at gravity scaled by FeverSpeed.
    /// </summary>
    private bool isFever;
    private bool isGameReady;
    private bool isGameOver;
    /// <summary>
    /// 0 is link three, 1 is link seven, 2 is the bubble, and 3 or more is the skill. It is saved
    /// under "Guide_step".
    /// </summary>
    private int guideStep;
    /// <summary>
    /// Makes sure the 20-piece refill at step 2 happens only once.
    /// </summary>
    private bool bubbleExplodeFirst;
    /// <summary>
    /// Push that RefreshBlockPos applies to every piece when it shuffles.
    /// </summary>
    private int force = 100;

    [SerializeField]
    private MButton refreshBtn;
    [SerializeField]
    private GameObject[] refreshArea;

    void Start()
    {
        // guideStep has to be read before any piece spawns, because FirstStep, ShowHand and
        // GenerateBlocks all branch on it.
        guideStep = KVStorage.GetInt("Guide_step");
        Initialize();
        Singleton<GameplayRules>.Instance.Init();

        // Every listener added here is removed in OnDestroy; keep the two lists matched.
        GameEvents.GameReady.AddListener(OnGameReady);
        GameEvents.GuideGameOver.AddListener(OnGameOver);
        GameEvents.GuideStartTsumEnter.AddListener(ShowTusmStart);
        GameEvents.BlockFlyEvent.AddListener(OnBlockFlyEvent);

        GameEvents.SkillExecuteEvent.AddListener(SkillExecuteEvent);
        GameEvents.AddConnectBlockEvent.AddListener(AddConnectBlockEvent);
        GameEvents.AddRandomBlockEvent.AddListener(AddRandomBlockEvent);
        refreshBtn.onClick.AddListener(RefreshBlockPos);

    }

    private void Initialize()
    {
        // The session must already hold its characters, or GetCharacter throws on the null list.
        characters = GameSession.CurrentSession.Characters;
        blocks = new List<Block>();
        reusableBlocks = new Stack<Block>();
        connectingBlocks = new List<Block>();
        possibleBlocks = new List<Block>();
        possibleNextBlocks = new List<Block>();
        explodeBlocks = new List<Block>();
        bubbles = new List<Block>();
        // FingerTouch has to sit on this same GameObject. The four delegates below route all touch
        // input into this board.
        fingerTouch = GetComponent<FingerTouch>();
        fingerTouch.IsTouchableBlock = new FingerTouch.TouchableBlockDelegate(IsTouchableBlock);
        fingerTouch.GetLastSecondBlock = new FingerTouch.LastSecondBlockDelegate(GetLastSecondBlock);
        fingerTouch.OnTouchBlock = new Action<Block, Block>(OnTouchBlock);
        fingerTouch.OnRelease = new Action(OnTouchRelease);
        generatedBlockCount = 0;
        // The integer overload excludes its upper bound, so the big piece comes at a running count
        // from 50 to 499.
        bigBlockOrder = UnityEngine.Random.Range(50, 500);
        ProbabilityConfig.Instance.Init();
    }

    /// <summary>
    /// Undoes every subscription made in Start, so a destroyed board no longer receives event
    /// callbacks.
    /// </summary>
    void OnDestroy()
    {
        GameEvents.GameReady.RemoveListener(OnGameReady);
        GameEvents.GuideGameOver.RemoveListener(OnGameOver);
        GameEvents.GuideStartTsumEnter.RemoveListener(ShowTusmStart);
        GameEvents.BlockFlyEvent.RemoveListener(OnBlockFlyEvent);

        GameEvents.SkillExecuteEvent.RemoveListener(SkillExecuteEvent);
        GameEvents.AddConnectBlockEvent.RemoveListener(AddConnectBlockEvent);
        GameEvents.AddRandomBlockEvent.RemoveListener(AddRandomBlockEvent);
        refreshBtn.onClick.RemoveListener(RefreshBlockPos);
    }

    protected void OnGameReady()
    {
        isGameReady = true;
        FirstStep();
        SoundManager.PlayLevelMusic();
    }


    /// <summary>
    /// Drops three pieces of the current character at x = -1, 0 and 1 from y = 8, so exactly three
    /// of them land close enough to link.
    /// </summary>
    private void FirstStep()
    {
        for (int i = 0; i < 3; ++i)
        {
            float posx = -1 + i;
            float posy = 8f;
            int id = CharacterCollection.Instance.CurrentCharacter.ID;
            NewBlockAtPos(id, false, new Vector3(posx, posy), BubbleType.Normal);
        }
        ShowHand();
    }


    /// <summary>
    /// Drops seven pieces at x = -3 to 3, one per unit, so the player can link exactly seven.
    /// </summary>
    private void SecondStep()
    {
        for (int i = 0; i < 7; ++i)
        {
            float posx = -3 + i;
            float posy = 8f;
            int id = CharacterCollection.Instance.CurrentCharacter.ID;
            NewBlockAtPos(id, false, new Vector3(posx, posy), BubbleType.Normal);
        }
        ShowHand();
    }

    

    /// <summary>
    /// Shows a hint only for steps 0 and 1. At any other step the panel stays as it is.
    /// </summary>
    private void ShowHand()
    {
        string eventValue;
        if (guideStep == 0)
        {
            eventValue = "Connect 3 or more pets";
            guidePanel.ShowWithContext(0, guideSprite[0], eventValue, "How to clear", false);
        }
        else if (guideStep == 1)
        {
            eventValue = "Connect 7 or more to get a Bubble! Tap it and see what happens!";
            guidePanel.ShowWithContext(1, guideSprite[1], eventValue, "Magical Bubble", false);
        }
    }

    private void ShowTusmStart() {
        guidePanel.ShowWithContext(3, guideSprite[2], "Your MyPet is Alien, so clear Alien to charge it up. Once it glows yellow, tap it!", "MyPet Skill", true);
    }

    /// <summary>
    /// OnTouchRelease runs before isGameOver is set, because it returns early once the game is
    /// over. A chain still held is therefore resolved first. The exit dialog opens 2.5 seconds
    /// later through a timer bound to this component.
    /// </summary>
    private void OnGameOver()
    {
        OnTouchRelease();
        isGameOver = true;
        SoundManager.StopLevelMusic();
        SoundManager.StopFeverMusic();
        SoundManager.Reset();
        guidePanel.gameObject.SetActive(false);
        Timer.Schedule(2.5f, () =>
        {
            DialogUtil.ShowDialog("GuideExitDialog");
        }, this);
    }

    private void OnBlockFlyEvent(BlockFlyInfo blockFlyInfo)
    {
        // A null info has nothing to fly; a real one flies even after game over.
        if (blockFlyInfo == null)
        {
            return;
        }
        ShowFloatingTsum(blockFlyInfo);
    }

    /// <summary>
    /// Both branches run the same effect and differ only in where the piece flies. The optional
    /// onComplete fires when the flight ends.
    /// </summary>
    private void ShowFloatingTsum(BlockFlyInfo blockFlyInfo)
    {
        if (blockFlyInfo.isLeader)
        {
            ExplodeEffects.Instance.ShowFloatingTsum(blockFlyInfo.rotation, blockFlyInfo.position, skillTransform.position, blockFlyInfo.sprite, () =>
            {
                if (blockFlyInfo.onComplete != null)
                {
                    blockFlyInfo.onComplete();
                }
            });
        }
        else
        {
            ExplodeEffects.Instance.ShowFloatingTsum(blockFlyInfo.rotation, blockFlyInfo.position, feverProTransform.position, blockFlyInfo.sprite, () =>
            {
                if (blockFlyInfo.onComplete != null)
                {
                    blockFlyInfo.onComplete();
                }
            });
        }
    }

    /// <summary>
    /// Spawns count minus genBubblesCount pieces of the current character; GenerateBlocks(20, 1)
    /// spawns 19. At step 0 the x range narrows to ±1.5. From step 2 on, pieces are stacked in
    /// height so they don't all spawn at one point.
    /// </summary>
    private void GenerateBlocks(int count, int genBubblesCount)
    {
        float posy = 8f;
        count -= genBubblesCount;
        for (int i = 0; i < count; ++i)
        {
            float posx = UnityEngine.Random.Range(-3.5f, 3.5f);
            float posy1;
            int id = CharacterCollection.Instance.CurrentCharacter.ID;
            if (guideStep == 0)
            {
                posx = UnityEngine.Random.Range(-1.5f, 1.5f);
                posy1 = posy;
            }
            else if (guideStep == 1)
            {
                posy1 = posy;
            }
            else if (guideStep == 2)
            {
                // The integer Range excludes its top, so for count 19 the offset is 0 to 4 and
                // pieces start at y 8 to 12.
                posy1 = UnityEngine.Random.Range(0, count / 4 + 1) + posy;
            }
            else
            {
                posy1 = UnityEngine.Random.Range(0, count / 4 + 1) + posy;
            }
            // True for the one piece whose running index hits bigBlockOrder. For example, with
            // generatedBlockCount 40 and bigBlockOrder 45, the piece at i = 5 is big.
            bool isBigBlock = generatedBlockCount + i == bigBlockOrder;
            NewBlockAtPos(id, isBigBlock, new Vector3(posx, posy1), BubbleType.Normal);
        }
        // At step 2 every non-bubble piece is half transparent, leaving only bubbles opaque. The
        // first child must carry a SpriteRenderer.
        if (guideStep == 2)
        {
            foreach (Block block in blocks)
            {
                if (!block.IsBubble)
                {
                    UnityUtil.SetAlpha(block.transform.GetChild(0).GetComponent<SpriteRenderer>(), 0.5f);
                }
            }
        }
        generatedBlockCount += count;
    }

    private void NewBlockAtPos(int blockId, bool isBigBlock, Vector2 pos, BubbleType bubbleType = BubbleType.Normal)
    {
        Block block = CreateBlock(blockId, isBigBlock, bubbleType);
        SetBlockContent(block, blockId, isBigBlock, pos, bubbleType);
    }

    /// <summary>
    /// Sets the position before the content. Id 0 marks a bubble, so only then is the bubble look
    /// applied. Every piece, new or reused, is added back to blocks here.
    /// </summary>
    private void SetBlockContent(Block block, int blockId, bool isBigBlock, Vector2 pos, BubbleType bubbleType = BubbleType.Normal, bool isFadeIn = false)
    {
        block.transform.localPosition = pos;
        block.SetContent(blockId, GetCharacter(blockId), ScoreManager.Instance.IsTsumBlock(blockId), isBigBlock, isFadeIn);
        if (blockId == 0)
        {
            block.SetBubble(bubbleType);
        }
        blocks.Add(block);
    }

    /// <summary>
    /// Returns null when no session character has this id.
    /// </summary>
    private Character GetCharacter(int id)
    {
        return characters.FirstOrDefault(x => x.ID == id);
    }

    /// <summary>
    /// Gives a piece already on the board new content with a fade-in. GenBubblesOnReach7 uses it to
    /// turn the last piece of a chain into a bubble in place.
    /// </summary>
    private void ReuseBlock(Block block, int blockId, bool isBigBlock, Vector2 pos, BubbleType bubbleType = BubbleType.Normal)
    {
        SetBlockContent(block, blockId, isBigBlock, pos, bubbleType, true);
    }

    /// <summary>
    /// Takes a piece from the pool before it instantiates one. Gravity is set on every call, so a
    /// reused piece picks up the current fever speed.
    /// </summary>
    private Block CreateBlock(int blockId, bool isBigBlock, BubbleType bubbleType = BubbleType.Normal)
    {
        Block block = null;
        if (reusableBlocks.Count > 0)
        {
            block = reusableBlocks.Pop();
            block.Reuse();
        }
        else
        {
            block = Instantiate(blockPrefab, this.transform);
        }
        float gravity = GameData.gravityScale;
        if (isFever)
        {
            gravity *= Singleton<GameplayRules>.Instance.FeverSpeed;
        }
        block.SetGravityScale(gravity);
        if (blockId == 0)
        {
            block.BubbleType = bubbleType;
        }
        return block;
    }

    /// <summary>
    /// Has two cases. When the finger comes back onto the second-to-last piece, the last piece is
    /// dropped from the chain. When the piece is a valid next step, it is appended. Either way, the
    /// line, the hints, the bubble state and the highlights are refreshed afterwards.
    /// </summary>
    private void OnTouchBlock(Block block, Block lastBlock)
    {
        if (GetLastSecondBlock() == block)
        {//回退上一步
            if (lastBlock)
            {
                lastBlock.DetectFinger(false);
            }
            Block removeBlock = connectingBlocks.Last();
            connectingBlocks.RemoveAt(connectingBlocks.Count - 1);
            removeBlock.ClearSelection();

            connectionText.ShowCount(block.transform.position, connectingBlocks.Count);
            if (!block.IsBubble)
            {
                block.DetectFinger(true);
            }
        }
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
            // From the fourth piece in the chain onward, ShowPoint gets true.
            block.ShowPoint(connectingBlocks.Count > 3);
            connectionText.ShowCount(block.transform.position, connectingBlocks.Count);
        }

        UpdateConnectBlock();
        UpdatePossibleBlocks();
        CheckBubble(block);
        ChangeBlockColors();
    }

    /// <summary>
    /// While a finger is down, the line is redrawn every frame so it follows the moving pieces. For
    /// chains that start on a normal piece, the hints are recomputed every 0.2 seconds. Chains that
    /// start on a bubble keep the blast set from BubbleSelect.
    /// </summary>
    private void Update()
    {
        if (isGameOver)
        {
            return;
        }
        if (Input.touchCount > 0)
        {
            UpdateConnectBlock();
        }
        if (connectingBlocks.Count > 0 && connectingBlocks.First().IsBubble == false)
        {
            timeSinceLastUpdateBlocks += Time.deltaTime;
            if (timeSinceLastUpdateBlocks > 0.2f)
            {
                UpdatePossibleBlocks();
                ChangeBlockColors();
            }
        }
    }

    /// <summary>
    /// Acts only when the chain holds one piece. Touching a normal piece hides the bubble ring, and
    /// a chain that starts on a bubble selects that bubble.
    /// </summary>
    private void CheckBubble(Block block)
    {
        if (connectingBlocks.Count == 1)
        {
            Block first = connectingBlocks.First();
            if (!block.IsBubble)
            {
                BubbleRing.Hide();
            }
            else if (first.IsBubble)
            {
                BubbleSelect(first);
            }
        }
    }

    /// <summary>
    /// At step 2 this also brings back the bubble hint and points the hand at the bubble while the
    /// bubble is active. The bubble's neighbours within the blast radius become the highlighted
    /// set.
    /// </summary>
    private void BubbleSelect(Block first)
    {
        if (guideStep == 2)
        {
            guidePanel.ShowWithContext(2, guideSprite[1], "Connect 7 or more to get a Bubble! Tap it and see what happens!", "Magical Bubble", false);
            if (first.gameObject.activeInHierarchy)
            {
                guidePanel.ShowHandAtPos(first.transform);
            }
        }
        possibleBlocks.Clear();
        possibleBlocks.AddRange(GetExplosionBlocks(first));
        possibleBlocks.ForEach(x => x.SetConnectable(true));
        BubbleRing.Show(first.transform);
    }

    /// <summary>
    /// Returns null when the chain holds fewer than two pieces, so a one-piece chain can't step
    /// back.
    /// </summary>
    private Block GetLastSecondBlock()
    {
        if (connectingBlocks != null && connectingBlocks.Count > 1)
        {
            return connectingBlocks[connectingBlocks.Count - 2];
        }
        return null;
    }

    /// <summary>
    /// Colours are reset before Explode, because Explode empties the chain that the reset walks
    /// over. Calling UpdateConnectBlock on the empty chain erases the drawn line.
    /// </summary>
    private void OnTouchRelease()
    {
        if (isGameOver)
        {
            return;
        }
        connectionText.Hide();
        ResetBlockColors();
        Explode();
        possibleBlocks.Clear();
        possibleNextBlocks.Clear();
        BubbleRing.Hide();
        UpdateConnectBlock();
    }

    /// <summary>
    /// With an empty chain, any piece on the board can start one. After that, only direct
    /// neighbours in possibleNextBlocks are accepted.
    /// </summary>
    public bool IsPossibleBlock(Block block)
    {
        return (connectingBlocks.Count == 0 && blocks.Contains(block)) || possibleNextBlocks.Contains(block);
    }

    /// <summary>
    /// Also accepts the second-to-last piece, so that moving back onto it undoes a step in
    /// OnTouchBlock.
    /// </summary>
    public bool IsTouchableBlock(Block block)
    {
        return IsPossibleBlock(block) || GetLastSecondBlock() == block;
    }

    private void ChangeBlockColors()
    {
        foreach (Block block in connectingBlocks)
        {
            block.coverRenderer.gameObject.SetActive(false);
        }
        foreach (Block block in possibleBlocks)
        {
            block.SetConnectable(true);
        }
    }

    private void ResetBlockColors()
    {
        foreach (Block block in connectingBlocks)
        {
            block.DetectFinger(false);
            block.HidePoint();
            block.CoinDisable();
            block.coverRenderer.gameObject.SetActive(false);
        }
        foreach (Block block in possibleBlocks)
        {
            block.coverRenderer.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A breadth-first fill over same-id, non-bubble pieces that are not already in the chain. For
    /// example, if the chain ends at A, B and C link to A, and D links to C, then the next set is
    /// {B, C} and the reachable set is {B, C, D}.
    /// </summary>
    private void UpdatePossibleBlocks()
    {
        possibleBlocks.ForEach(x => x.SetConnectable(false));
        possibleBlocks.Clear();
        possibleNextBlocks.Clear();
        if (connectingBlocks.Count == 0)
        {
            return;
        }
        Block currentBlock = connectingBlocks.Last();
        List<Block> possibles = blocks.FindAll(x => x.BlockId == currentBlock.BlockId
                                                && !x.IsBubble
                                                && !connectingBlocks.Contains(x));
        List<Block> matches = MatchPossibleBlock(currentBlock, possibles);
        if (matches != null)
        {
            possibleNextBlocks.AddRange(matches);
            possibleBlocks.AddRange(matches);
        }
        // Count is read again on every pass, so pieces appended during the loop are expanded too.
        // Each match is removed from possibles, so no piece is added twice.
        for (int i = 0; i < possibleBlocks.Count; ++i)
        {
            Block block = possibleBlocks[i];
            matches = MatchPossibleBlock(block, possibles);
            if (matches != null)
            {
                possibleBlocks.AddRange(matches);
            }
        }
        timeSinceLastUpdateBlocks = 0f;
    }

    /// <summary>
    /// Walks backwards so RemoveAt doesn't skip entries. It removes each match from blocksToCheck,
    /// so the caller's list shrinks. It returns null, not an empty list, when nothing links.
    /// </summary>
    private List<Block> MatchPossibleBlock(Block currentBlock, List<Block> blocksToCheck)
    {

        List<Block> matches = null;
        for (int j = blocksToCheck.Count - 1; j >= 0; --j)
        {
            Block block = blocksToCheck[j];
            if (block != currentBlock)
            {
                if (currentBlock.CanConnectTo(block))
                {
                    if (matches == null)
                    {
                        matches = new List<Block>();
                    }
                    matches.Add(block);
                    blocksToCheck.RemoveAt(j);
                }
            }
        }
        return matches;
    }

    /// <summary>
    /// Gathers every non-bubble piece whose collider overlaps a circle of radius about 1.95 around
    /// the bubble. The bubble itself and pieces already exploding are left out, and colliders
    /// without a Block are skipped.
    /// </summary>
    private List<Block> GetExplosionBlocks(Block currentBlock)
    {
        float r = 1.9499999f;
        List<Block> result = new List<Block>();
        Collider2D[] colliders = Physics2D.OverlapCircleAll(currentBlock.transform.position, r);
        if (colliders != null && colliders.Length > 0)
        {
            foreach (Collider2D col in colliders)
            {
                Block block = col.gameObject.GetComponent<Block>();
                if (block && !block.IsBubble && currentBlock != block && !explodeBlocks.Contains(block))
                {
                    result.Add(block);
                }
                Collider2D[] current = new Collider2D[10];
                col.OverlapCollider(new ContactFilter2D(), current);
            }
        }
        return result;
    }

    /// <summary>
    /// Passes the chain's positions in touch order. An empty chain passes an empty array.
    /// </summary>
    private void UpdateConnectBlock()
    {
        Vector3[] positions = new Vector3[connectingBlocks.Count];
        for (int i = 0; i < connectingBlocks.Count; ++i)
        {
            positions[i] = connectingBlocks[i].gameObject.transform.position;
        }
        LineDrawer.instance.Draw(positions);
    }

    /// <summary>
    /// At step 0 only a chain of exactly 3 explodes, and at step 1 only exactly 7; any other length
    /// is dropped and the step stays. From step 2 on, three or more explode, a single bubble blasts
    /// its neighbours, and two normal pieces are just let go. The step advances only after
    /// DoExplode, and OnExplodeComplete expects the advanced step when the chain finishes.
    /// </summary>
    private void Explode()
    {
        if (connectingBlocks.Count == 0)
        {
            return;
        }
        if (guideStep == 0)
        {
            if (connectingBlocks.Count == 3)
            {
                DoExplode();
                guideStep++;
            }
            connectingBlocks.Clear();
            return;
        }
        else if (guideStep == 1) {
            if (connectingBlocks.Count == 7)
            {
                DoExplode();
                guideStep++;
            }
            connectingBlocks.ForEach(x => x.ClearSelection());
            connectingBlocks.Clear();
            return;
        }
        if (connectingBlocks.Count >= 3)
        {
            DoExplode();
        }
        else if (connectingBlocks.Count == 1 && connectingBlocks.First().IsBubble)
        {
            Block first = connectingBlocks.First();
            // GetExplosionBlocks filters against explodeBlocks, leaving out blocks that are already
            // exploding.
            var bubbleExplodeList = GetExplosionBlocks(first);
            if (bubbleExplodeList.Count > 0)
            {
                // The bubble stays first in the chain, and BubbleExplode and DoExplode rely on
                // that for the blast position and the score position.
                connectingBlocks.AddRange(bubbleExplodeList);
            }
            BubbleExplode(first);
        }
        connectingBlocks.Clear();
    }

    private void BubbleExplode(Block block)
    {
        BubbleExplodAnim.Show(canvas, connectingBlocks.First().transform.position, block.BubbleType, null, connectingBlocks.Count);
        DoExplode(true);
        if (bubbles.Contains(block))
        {
            bubbles.Remove(block);
        }
    }

    /// <summary>
    /// The caller clears connectingBlocks afterwards, so it is still full while the score position
    /// is read here. A big piece counts as five, so six pieces with one big piece give
    /// singleBlockCount 10. Only a normal chain that reaches the session threshold makes a bubble.
    /// </summary>
    private void DoExplode(bool isBubbleExplode = false, bool isSkillExplode = false, bool isFinalReward = false)
    {
        explodeBlocks.AddRange(connectingBlocks);
        Block[] chainBlocks = connectingBlocks.ToArray();
        int explodeCount = chainBlocks.Length;

        int singleBlockCount = explodeCount;
        foreach (Block block in chainBlocks)
        {
            if (block.IsBigBlock)
            {
                singleBlockCount += 4;
            }
        }
        bool isGenBubble = singleBlockCount >= GameSession.CurrentSession.BubbleRequredTsumCount && !isBubbleExplode && !isSkillExplode && !isFinalReward;
        for (int i = 0; i < chainBlocks.Length; ++i)
        {
            Block block = chainBlocks[i];
            Block nextBlock = null;
            if (i + 1 < chainBlocks.Length)
            {
                nextBlock = chainBlocks[i + 1];
            }
            block.PreExplode(nextBlock);
            if (block.IsBubble)
            {
                SoundManager.BubbleExplodeSound(this);
            }
            blocks.Remove(block);
        }
        // The explode sequence starts from the first block. OnExplodeComplete is called back with
        // each block's index, and chainBlocks is assumed non-empty; every caller checks that the
        // chain has entries first.
        chainBlocks[0].Explode(canvas, coinText, OnExplodeComplete, chainBlocks, 0, explodeCount, singleBlockCount, isGenBubble, isBubbleExplode, 0, isFever, isSkillExplode);

        if (singleBlockCount > 0)
        {
            float scoreMultiplier = 1f;
            if (isBubbleExplode)
            {
                BubbleBonus(chainBlocks[0], out scoreMultiplier);
            }
            ScoreManager.Instance.UpdateCombo();
            ScoreManager.Instance.UpdateSingleCount(singleBlockCount);
            int score = ScoreManager.Instance.GetScore(explodeBlocks, singleBlockCount, scoreMultiplier);
            // The score pops at the bubble for a bubble blast, at the last piece for a normal
            // chain, and at the middle piece for a skill. With 7 pieces the skill index is (7 + 1)
            // / 2 - 1 = 3.
            int index = isBubbleExplode ? 0 : (connectingBlocks.Count - 1);
            index = isSkillExplode ? (connectingBlocks.Count + 1) / 2 - 1 : index;
            Vector2 pos = connectingBlocks[index].transform.position;
            PlayScoreAnim(score, singleBlockCount, pos, ScoreManager.Instance.UpdateScore(singleBlockCount, score), isBubbleExplode);
        }
    }


    /// <summary>
    /// Called once per piece index as the explode sequence advances. When a bubble is due, the last
    /// index turns its piece into a bubble, so pooling happens at the second-to-last index and
    /// leaves that piece out. Otherwise every piece is pooled at the last index.
    /// </summary>
    private void OnExplodeComplete(Block block, Block[] chainBlocks, int index, int explodeCount, int scoreCount, bool isGenBubble, bool isBubbleExplode, bool isSkillExplode)
    {
        if (!isBubbleExplode && isGenBubble && index == explodeCount - 1 && !isSkillExplode)
        {
            GenBubblesOnReach7(scoreCount, block);
        }
        else if (index == explodeCount - 1 || (!isBubbleExplode && isGenBubble && index == explodeCount - 2))
        {
            int total = isGenBubble ? chainBlocks.Length - 1 : chainBlocks.Length;
            for (int i = 0; i < total; ++i)
            {
                chainBlocks[i].gameObject.SetActive(false);
                reusableBlocks.Push(chainBlocks[i]);
                if (explodeBlocks.Contains(chainBlocks[i]))
                {
                    explodeBlocks.Remove(chainBlocks[i]);
                }
            }
            // The piece that became a bubble leaves explodeBlocks, so it can be selected and
            // blasted.
            if (isGenBubble && explodeBlocks.Contains(chainBlocks.Last()))
            {
                explodeBlocks.Remove(chainBlocks.Last());
            }

            // 引导爆炸
            if (guideStep == 1)
            {
                guidePanel.HideHand();
                SecondStep();
            }
            else if (guideStep == 2 && !bubbleExplodeFirst)
            {
                GenerateBlocks(20, isGenBubble && !isBubbleExplode ? 1 : 0);
                bubbleExplodeFirst = true;
                guidePanel.HideHand();
            }
        }
        // Not tied to an index. It runs on the first callback of a bubble blast at step 2, and the
        // increment inside makes the later callbacks skip it. isGenBubble is never set for a
        // bubble blast, so both refills spawn 10 normal pieces. The saved step becomes 3, and
        // every piece gets its full opacity back.
        if (isBubbleExplode && guideStep == 2)
        {
            //刷新
            GenerateBlocks(10, isGenBubble && !isBubbleExplode ? 1 : 0);
            guidePanel.HideHand();
            guideStep += 1;
            KVStorage.SetInt("Guide_step", guideStep);
            KVStorage.Flush();
            guidePanel.ShowWithContext(3, guideSprite[2], "Your MyPet is Alien, so clear Alien to charge it up. Once it glows yellow, tap it!", "MyPet Skill", false);
            GenerateBlocks(10, isGenBubble && !isBubbleExplode ? 1 : 0);
            foreach (var item in blocks)
            {
                UnityUtil.SetAlpha(item.transform.GetChild(0).GetComponent<SpriteRenderer>(), 1f);
            }
        }
    }

    /// <summary>
    /// Flies toward the fever score label while fever is on. The count fireworks are skipped for
    /// bubble blasts.
    /// </summary>
    private void PlayScoreAnim(int score, int scoreCount, Vector2 pos, Action onCompleted, bool isBubbleExplode)
    {
        Vector3 center = scoreText.position;
        if (ScoreManager.Instance.GetScoreInfo().isFever)
        {
            center = feverScoreText.position;
        }
        if (!isBubbleExplode)
        {
            CountFireworksAnim.Show(canvas, pos, scoreCount);
        }
        ScoreFireworksAnim.Show(canvas, pos, center, scoreCount, score.ToString(), onCompleted);
    }

    /// <summary>
    /// A bubble bonus item adds one to the count before the lookups. When the roll of 0 to 99 falls
    /// under the big-piece probability, bigBlockOrder is set so that the second piece of the next
    /// GenerateBlocks batch is big. After the effect, the piece is rebuilt in place as a bubble
    /// with id 0.
    /// </summary>
    private int GenBubblesOnReach7(int count, Block block)
    {
        if (GameSession.CurrentSession.BonusItems.HasBubbleBonus)
        {
            ++count;
        }
        float prob = ProbabilityConfig.Instance.GetBigTsumProbability(count);
        if (UnityEngine.Random.Range(0, 100) < prob)
        {
            bigBlockOrder = generatedBlockCount + 1;
        }
        ProbabilityTypes probs = ProbabilityConfig.Instance.GetConnectionProbability(count);
        BubbleType bubbleType = probs.BubbleType;

        block.ShowGenBubbleEffect(
        () =>
        {
            bubbles.Add(block);
            SoundManager.BubbleCreateSound(this);
            ScoreManager.Instance.UpdateBubbleCount();
            ReuseBlock(block, 0, false, block.transform.position, bubbleType);
            // At step 2 the new bubble becomes the whole chain, so CheckBubble selects it and the
            // hand points at it without a touch.
            if (guideStep == 2)
            {
                connectingBlocks.Add(block);
                CheckBubble(block);
            }
        }
        );
        return 1;
    }

    /// <summary>
    /// Only a Score bubble doubles the score. A Time bubble adds 2 while the game is running, and a
    /// Coin bubble awards 10 coins. Every other type leaves the multiplier at 1.
    /// </summary>
    private void BubbleBonus(Block block, out float multipleScore)
    {
        switch (block.BubbleType)
        {
            case BubbleType.Time:
                if (!isGameOver)
                {
                    //add time
                    GameEvents.GameAddTime.Invoke(2);
                }
                break;
            case BubbleType.Exp:
                ScoreManager.Instance.AddBubbleExp();
                break;
            case BubbleType.Coin:
                block.ShowCoinFireworks(10, block, canvas, coinText.position, ScoreManager.Instance.AddCoins(10));
                break;
            case BubbleType.Score:
                multipleScore = 2f;
                return;
        }
        multipleScore = 1f;
    }

    //刷新
    public void RefreshBlockPos()
    {
        if (isGameOver)
        {
            return;
        }
        foreach (GameObject area in refreshArea)
        {
            area.SetActive(true);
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
            foreach (GameObject area in refreshArea)
            {
                area.SetActive(false);
            }
        }, this);
        UserBehavior.Instance.PlayShuffle();
    }

    /// <summary>
    /// Adds one piece chosen by a skill, skipping bubbles, exploding pieces and pieces already in
    /// the chain. GenFriend also needs a context, and it skips pieces that already have the skill's
    /// id or the friend id. SetSkillSorting gets true from the fourth piece onward.
    /// </summary>
    private void AddConnectBlockEvent(Block block, TsumSkillType tsumSkillType, TsumSkillContext tsumSkillContext)
    {
        switch (tsumSkillType)
        {
            case TsumSkillType.Explode:
            case TsumSkillType.GenBubble:
                if (block.IsBubble || explodeBlocks.Contains(block) || connectingBlocks.Contains(block))
                {
                    break;
                }
                connectingBlocks.Add(block);
                block.SetConnectable(true);
                block.SetSkillSorting(connectingBlocks.Count > 3);
                break;
            case TsumSkillType.GenFriend:
                if (!block.IsBubble && !explodeBlocks.Contains(block) && !connectingBlocks.Contains(block)
                    && tsumSkillContext != null && block.BlockId != tsumSkillContext.blockId && block.BlockId != tsumSkillContext.friendBlockId)
                {
                    connectingBlocks.Add(block);
                    block.SetConnectable(true);
                    block.SetSkillSorting(connectingBlocks.Count > 3);
                }
                break;
        }
    }

    /// <summary>
    /// Gathers the indices of eligible pieces with the same filters as AddConnectBlockEvent,
    /// shuffles them and takes up to count. A GenFriend call without a context finds nothing. The
    /// indices stay valid because blocks doesn't change between gathering and use.
    /// </summary>
    private void AddRandomBlockEvent(int count, TsumSkillType tsumSkillType, TsumSkillContext tsumSkillContext)
    {
        List<int> availableBlocks = new List<int>();
        switch (tsumSkillType)
        {
            case TsumSkillType.Explode:
            case TsumSkillType.GenBubble:
                for (int i = 0, icnt = blocks.Count; i < icnt; ++i)
                {
                    var block = blocks[i];
                    if (!block.IsBubble && !explodeBlocks.Contains(block) && !connectingBlocks.Contains(block))
                    {
                        availableBlocks.Add(i);
                    }
                }
                break;
            case TsumSkillType.GenFriend:
                for (int i = 0, icnt = blocks.Count; i < icnt; ++i)
                {
                    var block = blocks[i];
                    if (!block.IsBubble && !explodeBlocks.Contains(block) && !connectingBlocks.Contains(block)
                        && tsumSkillContext != null && block.BlockId != tsumSkillContext.blockId && block.BlockId != tsumSkillContext.friendBlockId)
                    {
                        availableBlocks.Add(i);
                    }
                }
                break;
        }
        availableBlocks.Shuffle();
        for (int i = 0; i < count && i < availableBlocks.Count; ++i)
        {
            var index = availableBlocks[i];
            var block = blocks[index];
            connectingBlocks.Add(block);
            block.SetConnectable(true);
            block.SetSkillSorting(connectingBlocks.Count > 3);
        }
    }

    /// <summary>
    /// Whatever skill runs, the tutorial then ends through GuideGameOver. By then the chain is
    /// already empty, so OnGameOver's release has nothing to explode.
    /// </summary>
    private void SkillExecuteEvent(TsumSkillType tsumSkillType, TsumSkillContext tsumSkillContext)
    {
        switch (tsumSkillType)
        {
            case TsumSkillType.Explode:
                SkillExplode();
                break;
            case TsumSkillType.GenBubble:
                SkillGenBubble();
                break;
            case TsumSkillType.GenFriend:
                SkillGenFriend(tsumSkillContext);
                break;
        }
        GameEvents.GuideGameOver.Invoke();
    }

    /// <summary>
    /// With seven or more pieces, the middle piece is taken out and becomes a bubble, and the rest
    /// explode. With 8 pieces, index (8 + 1) / 2 - 1 = 3 is removed and 7 explode.
    /// </summary>
    private void SkillExplode()
    {
        if (connectingBlocks.Count > 0)
        {
            if (connectingBlocks.Count >= 7)
            {
                var block = connectingBlocks[(connectingBlocks.Count + 1) / 2 - 1];
                connectingBlocks.Remove(block);
                block.SkillReset();
                GenBubblesOnReach7(connectingBlocks.Count, block);
            }
            DoExplode(isBubbleExplode: false, isSkillExplode: true);
            connectingBlocks.ForEach(x => x.ResetSorting());
            connectingBlocks.Clear();
        }
    }

    /// <summary>
    /// Turns every chained piece into a bubble. Each one gets the full chain length for its
    /// probability lookups.
    /// </summary>
    private void SkillGenBubble()
    {
        if (connectingBlocks.Count > 0)
        {
            foreach (var block in connectingBlocks)
            {
                block.SkillReset();
                GenBubblesOnReach7(connectingBlocks.Count, block);
            }
            connectingBlocks.Clear();
        }
    }

    /// <summary>
    /// Changes every chained piece in place into the friend id and keeps its big-piece flag.
    /// Without a context, nothing happens and the chain is left as it is.
    /// </summary>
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
                var blockId = tsumSkillContext.friendBlockId;
                block.SetContent(blockId, GetCharacter(blockId), ScoreManager.Instance.IsTsumBlock(blockId), block.IsBigBlock, false);
            }
            connectingBlocks.Clear();
        }
    }
}
