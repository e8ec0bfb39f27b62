/*
 * Drives one physics piece on the board. SetContent sets its sprite, collider radius and falling
 * velocity for a character, a key or a bubble, and Reuse restores its visuals before it is used
 * again. Selection moves through DetectFinger, ShowPoint/HidePoint and the
 * SetSkillSorting/SkillReset pair, which raise the sorting order and restore the one captured in
 * Awake. Explode walks a chain of pieces linked through lastBlock: each piece calls the next with
 * index + 1 and a running animCount, and DoExplode emits particles, coins and a fly event for each
 * burst. The caller's completion fires once per piece, after its fade.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class Block : MonoBehaviour {
    [SerializeField]
    private Sprite keySprite;
    [SerializeField]
    private Sprite[] bubbleSprites;
    [SerializeField]
    private BubbleSpritePair[] bubblesIconSprites;

    [SerializeField]
    public UnityEngine.Rendering.SortingGroup sortingGroup;
    [SerializeField]
    public GameObject highlight;
    [SerializeField]
    public SpriteRenderer highlightRenderer;
    [SerializeField]
    public SpriteRenderer coverRenderer;
    [SerializeField]
    public SpriteRenderer centerIconRenderer;

    [SerializeField]
    public SpriteRenderer spriteRenderer;
    [SerializeField]
    public SpriteRenderer BubbleMaskRenderer;

    [SerializeField]
    private GameObject Point;
    [SerializeField]
    private ConnectionLineCoin connectionLineCoin;

    [SerializeField]
    private Rigidbody2D rigidbody2D;

    public int BlockId { get; private set; }

    public BubbleType BubbleType { get; set; }

    public Character Character { get; private set; }

    [HideInInspector]
    public bool IsCoin;

    [HideInInspector]
    public bool IsLeader;
    /// <summary>
    /// Next piece in an explode chain. PreExplode sets it, Explode recurses into it, and SetContent
    /// clears it.
    /// </summary>
    [HideInInspector]
    public Block lastBlock;
    [HideInInspector]
    public bool IsExplode;

    private CircleCollider2D collider2D;
    public bool IsBigBlock { get; private set; }

    [HideInInspector]
    public int areaIndex;

    /// <summary>
    /// Set by SetScanInfo; ShowGenMummyEffect moves the piece to this position.
    /// </summary>
    [HideInInspector]
    public Vector2 scanPosition;

    /// <summary>
    /// Collider radius after SetContent's scaling; CanConnectTo also reads the other piece's value.
    /// </summary>
    private float radius;

    /// <summary>
    /// Sprite scale captured in Awake. Big pieces are drawn at 1.8 times this scale.
    /// </summary>
    private Vector3 originScale;

    private float originRadius;

    /// <summary>
    /// Sorting layer and order captured in Awake, so ResetSorting can undo SetSkillSorting.
    /// </summary>
    private SortingInfo sortingInfo;

    /// <summary>
    /// Set by SetSkillSorting; DoExplode checks it so an exploding piece drops its skill highlight.
    /// </summary>
    private bool isSkillSelected;

    private float originCoverAlpha;

    /// <summary>
    /// Fly data from ShowGenMummyEffect. When it is non-empty, a big piece bursts once per entry
    /// instead of five times and uses each entry as that burst's fly info. Reuse clears it.
    /// </summary>
    private List<BlockFlyInfo> blockFlyInfos;

    /// <summary>
    /// One-shot flag. SetRigibodyForce sets it, and the next collision with a block uses it up.
    /// </summary>
    private bool isRefresh = false;

    /// <summary>
    /// Captures the unscaled sprite scale, collider radius, cover alpha and sorting, so later calls
    /// can scale from these values and restore them. SetContent needs them set first.
    /// </summary>
    private void Awake() {
        originScale = spriteRenderer.transform.localScale;
        collider2D = GetComponent<CircleCollider2D>();
        originRadius = collider2D.radius;
        originCoverAlpha = coverRenderer.color.a;
        sortingInfo = new SortingInfo() {
            layer = sortingGroup.sortingLayerID,
            order = sortingGroup.sortingOrder
        };
    }

    /// <summary>
    /// Resets a reused piece for new content. Id 0 marks a bubble and -1 a key, which is what
    /// IsBubble and IsKey read.
    /// </summary>
    public void SetContent(int id, Character character, bool isLeader, bool isBigBlock, bool isFadeIn = false) {
        Character = character;
        sortingGroup.sortingOrder = 0;
        spriteRenderer.transform.localScale = originScale * (isBigBlock ? 1.8f : 1f);
        highlightRenderer.gameObject.SetActive(false);
        coverRenderer.gameObject.SetActive(false);
        BlockId = id;
        UpdateSprite(character);
        IsLeader = isLeader;
        IsBigBlock = isBigBlock;
        IsExplode = false;
        lastBlock = null;
        
        // Collider scale is 1.8 for big pieces, 1.2 for bubbles and 1 otherwise; e.g. an origin
        // radius of 0.5 gives 0.9, 0.6 or 0.5.
        var scale = isBigBlock ? 1.8f : ((BlockId == 0) ? 1.2f : 1f);
        
        collider2D.radius = originRadius * scale;
        radius = collider2D.radius;
        // Starts the piece falling downward at 10 units per second.
        rigidbody2D.velocity = new Vector2(0, -10);
        // The fade-in starts at 0.15 alpha and reaches full alpha in 0.2 seconds.
        if (isFadeIn) {
            UnityUtil.SetAlpha(spriteRenderer, 0.15f);
            spriteRenderer.DOFade(1, 0.2f).SetEase(Ease.InQuart);
        } else {
            UnityUtil.SetAlpha(spriteRenderer, 1);
        }
        centerIconRenderer.gameObject.SetActive(false);
    }

    /// <summary>
    /// Needs BlockId and Character assigned first, as SetContent does. With no character, the id
    /// picks the key sprite or the first bubble frame, and any other id keeps the current sprite.
    /// Clearing the highlight and cover sprites leaves null content without an outline.
    /// </summary>
    private void UpdateSprite(Character character) {
        if (character == null) {
            switch (BlockId) {
                case -1:
                    spriteRenderer.sprite = keySprite;
                    break;
                case 0:
                    spriteRenderer.sprite = bubbleSprites[0];
                    break;
            }

            highlightRenderer.sprite = null;
            coverRenderer.sprite = null;
        } else {
            spriteRenderer.sprite = Character.TsumAssetData.sprite;
            highlightRenderer.sprite = Character.TsumAssetData.outline;
            coverRenderer.sprite = Character.TsumAssetData.shape;
        }
    }

    /// <summary>
    /// Shows the type's icon, or hides it when the table maps the type to a null sprite, then
    /// starts the frame cycle. Each call starts another coroutine.
    /// </summary>
    public void SetBubble(BubbleType bubbleType) {
        BubbleType = bubbleType;

        var icon = GetBubbleIcon(bubbleType);
        if (icon == null) {
            centerIconRenderer.gameObject.SetActive(false);
        } else {
            centerIconRenderer.gameObject.SetActive(true);
            centerIconRenderer.sprite = icon;
        }

        BubbleColorAnim();
    }

    public void SetGravityScale(float gravityScale) {
        rigidbody2D.gravityScale = gravityScale;
    }

    /// <summary>
    /// Arms a one-time push that OnCollisionEnter2D applies on the next contact with a block.
    /// </summary>
    public void SetRigibodyForce(float force) {
        isRefresh = true;
    }


    void OnCollisionEnter2D(Collision2D other) {
        if (isRefresh && other.gameObject.CompareTag("block")) {
            // Pushes away from the other piece with a force 600 times their offset; e.g. an offset
            // of (0.5, 0) gives (300, 0).
            rigidbody2D.AddForceAtPosition((transform.position - other.transform.position) * 600, Vector2.zero);
            isRefresh = false;
        }
    }

    /// <summary>
    /// Shows or hides the cover overlay, the same object that ShowHintAnimation fades.
    /// </summary>
    public void SetConnectable(bool connectalbe) {
        coverRenderer.gameObject.SetActive(connectalbe);
    }

    /// <summary>
    /// Lifts the piece to sorting order 11 with highlight and cover. In coin mode, a non-bubble
    /// piece draws its coin at order 12 and the coin background at 11, both at half alpha.
    /// </summary>
    public void SetSkillSorting(bool isCoin) {
        isSkillSelected = true;
        sortingGroup.sortingOrder = 11;
        highlightRenderer.gameObject.SetActive(true);
        SetConnectable(true);
        if (isCoin && BlockId != 0) {
            ShowCoin();
            connectionLineCoin.SetSortingOrder(sortingGroup.sortingOrder + 1);
            connectionLineCoin.Disable();
        }
    }

    public void ShowCoin() {
        connectionLineCoin.gameObject.SetActive(true);
        connectionLineCoin.ShowCoin();
    }

    /// <summary>
    /// Restores the snapshot taken in Awake; sortingInfo is null only before Awake has run.
    /// </summary>
    public void ResetSorting() {
        if (sortingInfo != null) {
            sortingGroup.sortingLayerID = sortingInfo.layer;
            sortingGroup.sortingOrder = sortingInfo.order;
            connectionLineCoin.ResetSortingOrder();
        }
    }

    public void SkillReset() {
        isSkillSelected = false;
        ResetSorting();
        HideCoin();
        highlightRenderer.gameObject.SetActive(false);
        SetConnectable(false);
    }

    /// <summary>
    /// Two pieces connect when their centres are closer than both radii plus 1.1 plus a margin: 0.4
    /// if both are big, 0.25 if one is. E.g. two radii of 0.5 with no big piece need a distance
    /// under 2.1.
    /// </summary>
    public bool CanConnectTo(Block another) {
        var distance = Vector2.Distance(transform.localPosition, another.transform.localPosition);
        var differ = 0f;
        if (IsBigBlock && another.IsBigBlock) {
            differ = 0.4f;
        } else if (IsBigBlock || another.IsBigBlock) {
            differ = 0.25f;
        }
        
        return distance < (radius + another.radius + 1.1f + differ);
    }

    /// <summary>
    /// Delay between bursts: 0.15 seconds, divided by the fever speed during fever; e.g. a fever
    /// speed of 1.5 gives 0.1.
    /// </summary>
    private float GetExplodeInterval() {
        var interval = 0.15f;
        if (ScoreManager.Instance.GetScoreInfo().isFever)
            interval /= Singleton<GameplayRules>.Instance.FeverSpeed;
        return interval;
    }

    /// <summary>
    /// Marks the piece as part of a pending chain, links the piece that explodes after it, and dims
    /// it to 0.6 alpha.
    /// </summary>
    public void PreExplode(Block _lastBlock) {
        IsExplode = true;
        lastBlock = _lastBlock;
        UnityUtil.SetAlpha(spriteRenderer, 0.6f);
    }

    /// <summary>
    /// Explodes this piece, then the next one in the lastBlock chain. Bubble and skill explosions
    /// play at once and recurse at once, so the whole chain starts in the same frame. Other
    /// explosions run as a tween sequence that reaches the next piece only after this piece's
    /// bursts and fade. animCount counts bursts across the whole chain and decides when coins
    /// appear.
    /// </summary>
    public void Explode(Canvas canvas, Transform coinText, Action<Block, Block[], int, int, int, bool, bool, bool> completion, Block[] blocks, int index, int explodeCount, int scoreCount, bool isGenBubble, bool isBubbleExplode, int animCount, bool isFever, bool isSkillExplode, bool isSilentExplode = false) {
        var fireworksData = new ExplodeData {
            canvas = canvas,
            coinText = coinText,
            index = index,
            scoreCount = scoreCount,
            explodeCount = explodeCount,
            isBubbleExplode = isBubbleExplode,
            animCount = animCount,
            isFever = isFever,
            isSkillExplode = isSkillExplode,
            isSilentExplode = isSilentExplode,
        };

        // Big pieces burst several times: once per prepared fly entry, or five times by default.
        // Only the last burst passes true for isShowFireworks.
        if (IsBigBlock) {
            if (isBubbleExplode || isSkillExplode) {
                var count = 5;
                if (blockFlyInfos != null && blockFlyInfos.Count > 0) {
                    count = blockFlyInfos.Count;
                }
                for (var i = 0; i < count; i++) {
                    BlockFlyInfo bfi = null;
                    // With no list, bfi stays null and DoExplode builds the fly info from this
                    // piece.
                    if (blockFlyInfos != null && blockFlyInfos.Count > 0 && i < blockFlyInfos.Count) {
                        bfi = blockFlyInfos[i];
                    }
                    DoExplode(fireworksData, i == count - 1, bfi);
                    // Each burst steps the count its next burst sees; the next piece gets the
                    // total through the argument passed on below.
                    fireworksData.animCount = ++animCount;
                }
                // Completion waits only for the fade, while the next piece below starts
                // immediately.
                DOTween.Sequence().Append(spriteRenderer.DOFade(0, GetExplodeInterval())).OnComplete(() => {
                    if (completion != null) {
                        completion(this, blocks, index, explodeCount, scoreCount, isGenBubble, isBubbleExplode, isSkillExplode);
                    }
                });
                if (lastBlock) {
                    lastBlock.Explode(canvas, coinText, completion, blocks, index + 1, explodeCount, scoreCount, isGenBubble, isBubbleExplode, animCount, isFever, isSkillExplode, isSilentExplode);
                }
            }
            else {
                var count = 5;
                if (blockFlyInfos != null && blockFlyInfos.Count > 0) {
                    count = blockFlyInfos.Count;
                }
                // Bursts are spaced by the explode interval, with no gap after the last one.
                var tween = DOTween.Sequence();
                for (var i = 0; i < count; i++) {
                    BlockFlyInfo bfi = null;
                    if (blockFlyInfos != null && blockFlyInfos.Count > 0 && i < blockFlyInfos.Count) {
                        bfi = blockFlyInfos[i];
                    }
                    var isEnd = i == count - 1;
                    // Each burst steps the count its next burst sees; the next-piece callback
                    // below runs after all of them.
                    tween.AppendCallback(() => {
                        DoExplode(fireworksData, isEnd, bfi);
                        fireworksData.animCount = ++animCount;
                    });
                    if (!isEnd) {
                        tween.AppendInterval(GetExplodeInterval());
                    }
                }
                // The last piece of a chain that generates a bubble keeps its sprite visible
                // instead of fading.
                if (isGenBubble && index == blocks.Length - 1) {
                } else {
                    tween.Append(spriteRenderer.DOFade(0, GetExplodeInterval()));
                }
                // animCount is a captured local, so when this callback runs it already counts all
                // of this piece's bursts; e.g. entering at 2, five bursts hand 7 to the next
                // piece. Completion fires when the sequence ends.
                tween.AppendCallback(() => {
                    if (lastBlock) {
                        lastBlock.Explode(canvas, coinText, completion, blocks, index + 1, explodeCount, scoreCount, isGenBubble, isBubbleExplode, animCount, isFever, isSkillExplode, isSilentExplode);
                    }
                }).OnComplete(() => {
                    if (completion != null) {
                        completion(this, blocks, index, explodeCount, scoreCount, isGenBubble, isBubbleExplode, isSkillExplode);
                    }
                });
            }
        } else {
            if (isBubbleExplode || isSkillExplode) {
                DoExplode(fireworksData);
                // Stepped after DoExplode, so this burst saw the incoming count and the next piece
                // gets one more.
                animCount++;
                DOTween.Sequence().Append(spriteRenderer.DOFade(0, GetExplodeInterval())).OnComplete(() => {
                    if (completion != null) {
                        completion(this, blocks, index, explodeCount, scoreCount, isGenBubble, isBubbleExplode, isSkillExplode);
                    }
                });
                if (lastBlock) {
                    lastBlock.Explode(canvas, coinText, completion, blocks, index + 1, explodeCount, scoreCount, isGenBubble, isBubbleExplode, animCount, isFever, isSkillExplode, isSilentExplode);
                }
            }
            else {
                // One burst, a fade, then the next piece. The count is stepped inside the
                // callback, so the later callback passes on the new value.
                var tween = DOTween.Sequence();
                tween.AppendCallback(() => {
                    DoExplode(fireworksData);
                    animCount++;
                });
                if (isGenBubble && index == blocks.Length - 1) {
                } else {
                    tween.Append(spriteRenderer.DOFade(0, GetExplodeInterval()));
                }
                tween.AppendCallback(() => {
                    if (lastBlock) {
                        lastBlock.Explode(canvas, coinText, completion, blocks, index + 1, explodeCount, scoreCount, isGenBubble, isBubbleExplode, animCount, isFever, isSkillExplode, isSilentExplode);
                    }
                }).OnComplete(() => {
                    if (completion != null) {
                        completion(this, blocks, index, explodeCount, scoreCount, isGenBubble, isBubbleExplode, isSkillExplode);
                    }
                });
            }
        }
    }


    /// <summary>
    /// Silent explosions skip particles, coins, the fly event and sound, but they still hide the
    /// coin and undo skill selection.
    /// </summary>
    private void DoExplode(ExplodeData fireworksData, bool isShowFireworks = true, BlockFlyInfo blockFlyInfo = null) {
        if (!fireworksData.isSilentExplode) {
            ExplodeEffects.Instance.BoomParticle(fireworksData.index, fireworksData.explodeCount, isShowFireworks,transform.position,fireworksData.isBubbleExplode || fireworksData.isSkillExplode);

            // Coins appear only once the running burst count passes 2; e.g. counts 0, 1 and 2 show
            // none, and 3 shows the first coins.
            if (fireworksData.animCount > 2) {
                CreateCoins(fireworksData);
            }

            BlockFlyInfo info;
            if (blockFlyInfo == null) {
                info = new BlockFlyInfo();
                info.isLeader = IsLeader;
                info.rotation = transform.rotation;
                info.position = transform.position;
                info.sprite = spriteRenderer.sprite;
                info.blockID = BlockId;
                // CalculateReward runs now, and the action it returns is stored as this fly info's
                // onComplete.
                info.onComplete = CalculateReward(BlockId);
            }
            else {
                info = blockFlyInfo;
            }
            GameEvents.BlockFlyEvent.Invoke(info);
            //播放爆破音效
            PlayExplodeSound(fireworksData);
        }
        HideCoin();
        if (isSkillSelected) {
            SkillReset();
        }
    }

    /// <summary>
    /// Bubble and skill explosions play no sound here. Fever uses its own sound; otherwise the
    /// sound gets the piece's chain index and the current combo.
    /// </summary>
    private void PlayExplodeSound(ExplodeData fireworksData) {
        if (fireworksData.isBubbleExplode || fireworksData.isSkillExplode) return;
        if (fireworksData.isFever) {
            SoundManager.FeverExplodeSound(this);
        } else {
            var scoreInfo = ScoreManager.Instance.GetScoreInfo();
            SoundManager.ExplodeSound(this,fireworksData.index,scoreInfo.combo);
        }
    }

    /// <summary>
    /// Only the burst at count 3 credits the chain's coin total, computed from scoreCount. Every
    /// burst from 3 on flies coins, with the number chosen by its count. If that number is zero at
    /// count 3, the credit action reaches no coin.
    /// </summary>
    private void CreateCoins(ExplodeData fireworksData) {
        var animCount = fireworksData.animCount;
        Action addConisEvent = null;
        if (animCount == 3) {
            var coins = Singleton<GameplayRules>.Instance.GetConnectCoins(fireworksData.scoreCount, fireworksData.isFever);
            addConisEvent = ScoreManager.Instance.AddCoins(coins);
        }

        var count = Singleton<GameplayRules>.Instance.GetConnectSingleCoins(animCount, fireworksData.isFever);
        ShowCoinFireworks(count, this, fireworksData.canvas, fireworksData.coinText.position, addConisEvent);
    }

    /// <summary>
    /// Caps coins at five per call; e.g. 8 requested gives 5, and zero or less gives none.
    /// </summary>
    public void ShowCoinFireworks(int count, Block block, Canvas canvas, Vector3 to, Action addConisEvent) {
        count = (count > 5) ? 5 : count;
        for (var i = 0; i < count; i++) {
            CreateCoin(block, canvas, to, addConisEvent);
        }
    }

    private void CreateCoin(Block block, Canvas canvas, Vector3 to, Action addConisEvent) {
        CoinFireworksAnim.Show(canvas, block.transform.position, to, addConisEvent);
    }

    private Action CalculateReward(int characterID) {
        return ScoreManager.Instance.UpdateNumerical(characterID);
    }

    /// <summary>
    /// Kills tweens on the sprite's transform before resetting scale and colour, so leftover scale
    /// tweens can't change the reused piece. Also drops prepared fly data.
    /// </summary>
    public void Reuse() {
        spriteRenderer.transform.DOKill();
        spriteRenderer.transform.localScale = Vector3.one;
        spriteRenderer.color = Color.white;
        blockFlyInfos = null;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Marks the piece on a connection path with either the coin badge in coin mode or the plain
    /// point, never both.
    /// </summary>
    public void ShowPoint(bool isCoin) {
        IsCoin = isCoin;

        if (IsCoin) {
            Point.SetActive(false);
            ShowCoin();
        } else {
            Point.SetActive(true);
            HideCoin();
        }
    }

    public void ClearSelection() {
        Point.SetActive(false);
        HideCoin();
    }

    /// <summary>
    /// Coin pieces fade their badge to zero alpha but keep it active; the point is hidden in every
    /// case.
    /// </summary>
    public void HidePoint() {
        if (IsCoin) {
            connectionLineCoin.Hide();
        }
        Point.SetActive(false);
    }

    private void HideCoin() {
        connectionLineCoin.gameObject.SetActive(false);
    }

    /// <summary>
    /// Focus lifts the piece to order 1 and plays the connect sound. Bubbles get a punch of a
    /// quarter of their base scale; other pieces show the highlight and grow to 1.2 times. Unfocus
    /// returns to the base scale, which is 1.8 times originScale for big pieces.
    /// </summary>
    public void DetectFinger(bool isFocus, bool isBubble = false) {
        if (isFocus) {
            sortingGroup.sortingOrder = 1;
            if (isBubble) {
                spriteRenderer.transform.DOPunchScale(originScale * (IsBigBlock ? 1.8f : 1f) * 0.25f, 0.5f, 10, 0.5f).SetEase(Ease.OutElastic);
            } else {
                highlight.SetActive(true);
                spriteRenderer.transform.DOScale(originScale * (IsBigBlock ? 1.8f : 1f) * 1.2f, 0.5f).SetEase(Ease.OutElastic);
            }
            SoundManager.ConnectSound(this);
        } else {
            sortingGroup.sortingOrder = 0;
            highlight.SetActive(false);
            spriteRenderer.transform.DOScale(originScale * (IsBigBlock ? 1.8f : 1f), 0.5f).SetEase(Ease.OutElastic);
        }
    }

    public void ShowGenBubbleEffect(Action onComplete) {
        BubbleGenLights.Show(transform, onComplete);
    }

    /// <summary>
    /// Stores fly data that a later Explode of this big piece uses, then moves the piece upright to
    /// its scan position before the light effect.
    /// </summary>
    public void ShowGenMummyEffect(List<BlockFlyInfo> blockFlyInfos, Action onGenerate) {
        this.blockFlyInfos = blockFlyInfos;
        transform.position = scanPosition;
        transform.eulerAngles = Vector3.zero;
        MummyGenLights.Show(transform, onGenerate);
    }

    public void UpdateGenMummySprite(TsumSkillContext tsumSkillContext) {
        spriteRenderer.sprite = tsumSkillContext.sprite;
        highlightRenderer.sprite = tsumSkillContext.outline;
        coverRenderer.sprite = tsumSkillContext.shape;
    }

    /// <summary>
    /// Builds the same fly info DoExplode makes by default, calling CalculateReward as it does.
    /// </summary>
    public BlockFlyInfo GetGenMummyBlockFlyInfo() {
        var blockFlyInfo = new BlockFlyInfo();
        blockFlyInfo.isLeader = IsLeader;
        blockFlyInfo.rotation = transform.rotation;
        blockFlyInfo.position = transform.position;
        blockFlyInfo.sprite = spriteRenderer.sprite;
        blockFlyInfo.blockID = BlockId;
        blockFlyInfo.onComplete = CalculateReward(BlockId);
        return blockFlyInfo;
    }

    public void CoinDisable() {
        connectionLineCoin.Disable();
    }

    /// <summary>
    /// Throws when the table has no entry for the type; a matching entry with a null sprite makes
    /// SetBubble hide the icon.
    /// </summary>
    private Sprite GetBubbleIcon(BubbleType bubbleType) {
        return bubblesIconSprites.First(x => x.BubbleType == bubbleType).Sprite;
    }

    private void BubbleColorAnim(int index = 0) {
        StartCoroutine(BubbleColorAnimCoroutine(index));
    }

    /// <summary>
    /// Changes only the id, so IsBubble becomes true while the sprites stay as they are.
    /// </summary>
    public void MarkBlockToBubble()
    {
        BlockId = 0;
    }
    
    /// <summary>
    /// Cycles the bubble frames every 0.1 seconds and wraps to 0, with no exit of its own; e.g.
    /// with 4 frames the index runs 0, 1, 2, 3, 0. A non-bubble id adds a one-frame wait to each
    /// step. The mask copies each frame.
    /// </summary>
    private IEnumerator BubbleColorAnimCoroutine(int index = 0) {
        if (BlockId != 0) {
            yield return null;
        }
        spriteRenderer.sprite = bubbleSprites[index];
        BubbleMaskRenderer.sprite = spriteRenderer.sprite;
        yield return new WaitForSeconds(0.1f);
        if (++index >= bubbleSprites.Length) {
            index = 0;
        }
        yield return BubbleColorAnimCoroutine(index);
    }

    public bool IsBubble => BlockId == 0;

    public bool IsKey => BlockId == -1;

    /// <summary>
    /// Content without a character, such as keys and bubbles, scores 0.
    /// </summary>
    public int GetCharacterScore() {
        return Character == null ? 0 : Character.Score;
    }

    public void SetScanInfo(int index, Vector2 position) {
        this.areaIndex = index;
        this.scanPosition = position;
    }

    /// <summary>
    /// Loops the cover alpha down to 0 and back every 0.5 seconds until HideHintAnimation kills the
    /// tween and restores the alpha captured in Awake.
    /// </summary>
    public void ShowHintAnimation() {
        coverRenderer.gameObject.SetActive(true);
        coverRenderer.DOFade(0, 0.5f).SetLoops(-1, LoopType.Yoyo);
    }

    public void HideHintAnimation() {
        coverRenderer.gameObject.SetActive(false);
        coverRenderer.DOKill();
        UnityUtil.SetAlpha(coverRenderer, originCoverAlpha);
    }
}
