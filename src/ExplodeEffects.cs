/*
 * Spawns and recycles one-shot visual effects at world positions for other game code: particle
 * bursts, fireworks, floating sprites, time-bonus and coin effects. Awake stores the single
 * instance in a static property and OnDestroy clears it, so callers reach it through Instance.
 * Most effects reuse objects from a MemoryCache keyed by string. A method pops a cached object or
 * instantiates the prefab, plays it, and after a timer, tween or callback saves it back under the
 * same key. The big, last-one and circle-light effects are instead created fresh and destroyed
 * after one second.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class ExplodeEffects : MonoBehaviour
{
    [SerializeField] private GameObject[] effectPrefab;
    [SerializeField] private GameObject bigEffectPrefab;
    [SerializeField] private GameObject lastEffectPrefab;
    [SerializeField] private GameObject circleLightEffectPrefab;
    [SerializeField] private GameObject fireworksPrefab;
    [SerializeField] private AddSecEffect addSecPrefab;
    [SerializeField] private GameObject spritePrefab;
    [SerializeField] private GameObject feverEffectPrefab;
    [SerializeField] private CoinFireworksAnim coinFireworksPrefab;
    /// <summary>
    /// Null before Awake runs and after OnDestroy, so callers must not use it outside that window.
    /// </summary>
    public static ExplodeEffects Instance { get; private set; }
    /// <summary>
    /// Holds idle effect objects under keys such as "boom_0", "tsum" or "fireworks". It is created
    /// in Awake, so every show method needs Awake to have run first.
    /// </summary>
    private MemoryCache memoryCache;
    private void Awake()
    {
        Instance = this;
        memoryCache = new MemoryCache();
    }

    void OnDestroy()
    {
        Instance = null;
    }
    /// <summary>
    /// During fever, the fever effect replaces the normal burst and the method returns early.
    /// Otherwise index and isImmediate choose the prefab slot. After one second the particles are
    /// stopped if still playing and the object goes back to the cache.
    /// </summary>
    public void BoomParticle(int index, int explodeCount, bool isShowFireworks, Vector3 position, bool isImmediate)
    {
        //feverEffect
        if (ScoreManager.Instance.GetScoreInfo().isFever)
        {
            // The fever effect uses its own key so it never mixes with the normal boom slots.
            string effectIdentifier = "boom_fever";

            GameObject effect = memoryCache.PopCache(effectIdentifier);
            if (effect == null)
            {
                effect = Instantiate(feverEffectPrefab, transform);
            }

            var feverParticle = effect.GetComponent<ParticleSystem>();
            feverParticle.Play();
            // The "Start" trigger fires only when fireworks are requested and the object has an
            // Animator.
            Animator feverFireworksAnim = feverParticle.GetComponent<Animator>();
            if (isShowFireworks && feverFireworksAnim != null)
            {
                feverFireworksAnim.SetTrigger("Start");
            }
            effect.transform.position = position;
            Timer.Schedule(1.0f, () =>
            {
                if (feverParticle.isPlaying)
                {
                    feverParticle.Stop();
                }
                memoryCache.SaveCache(effectIdentifier, effect);
            }, this);
            return;
        }

        int effectPrefabIndex = 0;
        
        // Example: index 2 gives slot 0, index 5 gives slot 1, and any index with isImmediate
        // gives slot 0. effectPrefab therefore needs at least two entries.
        if (isImmediate || index < 3) {
            effectPrefabIndex = 0;
        } else {
            effectPrefabIndex = 1;
        }

        // The key carries the slot number, e.g. "boom_1", so objects from the two prefabs never
        // swap.
        string identifier = $"boom_{effectPrefabIndex}";

        GameObject boomEffect = memoryCache.PopCache(identifier);
        if (boomEffect == null)
        {
            boomEffect = Instantiate(effectPrefab[effectPrefabIndex], transform);
        }      
        boomEffect.transform.position = position;
        ParticleSystem particleSystem = boomEffect.GetComponent<ParticleSystem>();
        particleSystem.Play();
        Animator tsumFireworksAnim = boomEffect.GetComponent<Animator>();
        if (isShowFireworks && tsumFireworksAnim != null)
        {
            tsumFireworksAnim.SetTrigger("Start");
        }
        // Boom objects stay active while cached; the next pop only moves them and calls Play
        // again.
        Timer.Schedule(1.0f, () =>
        {
            if (particleSystem.isPlaying)
            {
                particleSystem.Stop();
            }
            memoryCache.SaveCache(identifier, boomEffect);
        }, this);
    }

    /// <summary>
    /// Not pooled: each call makes a new object that Destroy removes after one second.
    /// </summary>
    public void ShowBigEffect(Vector3 position)
    {
        GameObject effect = Instantiate(bigEffectPrefab, transform);
        effect.transform.position = position;
        effect.GetComponent<ParticleSystem>().Play();
        Destroy(effect, 1.0f);
    }
    
    private void ShowLastOneEffect(Vector3 position)
    {
        GameObject effect = Instantiate(lastEffectPrefab, transform);
        effect.transform.position = position;
        effect.GetComponent<ParticleSystem>().Play();
        Destroy(effect, 1.0f);
    }

    public void ShowCircleLight(Vector3 position)
    {
        GameObject effect = Instantiate(circleLightEffectPrefab, transform);
        effect.transform.position = position;
        effect.GetComponent<ParticleSystem>().Play();
        Destroy(effect, 1.0f);
    }

    public void ShowFireworks(Vector3 from, Vector3 to)
    {
        GameObject fireworks = memoryCache.PopCache("fireworks");
        // Created without a parent, unlike the particle effects.
        if (fireworks == null) {
            fireworks = Instantiate(fireworksPrefab);
        } else {
            fireworks.SetActive(true);
        }
        fireworks.transform.position = from;
        fireworks.GetComponent<ClueFireworksAnim>().PlayAnim(from, to, () => 
        {
            // Unity's bool check is false for a destroyed object, so only a live object is
            // deactivated and cached.
            if (fireworks) {
            fireworks.SetActive(false);
            memoryCache.SaveCache("fireworks", fireworks);
            }
        });
    }

    public void ShowFloatingTsum(Quaternion rotation, Vector3 from, Vector3 to, Sprite blockSprite, Action onComplete)
    {
        // Cached objects keep their old transform and sprite, so the lines below reset position,
        // rotation, scale, sprite and alpha on every call.
        GameObject block = memoryCache.PopCache("tsum");
      
        if (block == null) {
            block = Instantiate(spritePrefab);
        }
        block.SetActive(true);

        block.transform.position = from;
        block.transform.rotation = rotation;
        block.transform.localScale = 0.5f * Vector3.one;
        var spr = block.GetComponent<SpriteRenderer>();
        spr.sprite = blockSprite;
        UnityUtil.SetAlpha(spr, 0.0f);

        // Total time is about 1.1 s: a 0.15 s wait, a 0.2 s fade from alpha 0 to 1, then a 0.75 s
        // move to the target.
        DOTween.Sequence()
            .AppendInterval(0.15f)
            .Append(spr.DOFade(1.0f, 0.2f).SetEase(Ease.InSine))
            .Append(spr.transform.DOMove(to, 0.75f))
            .OnComplete(() =>
            {
                if (block)
                {
                    block.SetActive(false);
                    memoryCache.SaveCache("tsum", block);
                }
                // Called even when the block was destroyed, so the caller's continuation still
                // runs.
                onComplete?.Invoke();
            });
    }
    
    /// <summary>
    /// Reactivates a cached "addSec" object or instantiates a new one; this class never saves to
    /// that key.
    /// </summary>
    public AddSecEffect ShowAddSecEffect()
    {
        GameObject effect = memoryCache.PopCache("addSec");
        if (effect == null) {
            return Instantiate(addSecPrefab);
        } else {
            effect.SetActive(true);
            return effect.GetComponent<AddSecEffect>();
        }
        
    }
    
    public CoinFireworksAnim ShowCoinFireworks()
    {
        CoinFireworksAnim effect = null;
        GameObject pooledObject = memoryCache.PopCache("coinFireworks");
        if (pooledObject == null)
        effect = Instantiate(coinFireworksPrefab);         
         else {
            pooledObject.SetActive(true);
            effect = pooledObject.GetComponent<CoinFireworksAnim>();
        }     
        
        // RecycleEvent is reassigned on every call so its closure deactivates and caches this
        // exact object. The null check covers a cached object without the component.
        if (effect != null) {
            effect.RecycleEvent = ()=> {
                effect.gameObject.SetActive(false);
               
                memoryCache.SaveCache("coinFireworks", effect.gameObject);
            };
        }
        return effect;
    }
}
