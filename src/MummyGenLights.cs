/*
 * Runs an Animator-driven light effect loaded from Resources. Show instantiates it and stores the
 * callback. Public OnGenerate fires that callback, and Update destroys the object once layer 0's
 * state finishes.
 */
using UnityEngine;

public class MummyGenLights : MonoBehaviour
{
    [SerializeField] protected Animator animator;

    System.Action onGenerate;

    public static void Show(Transform parent, System.Action onGenerate)
    {
        var prefab = Resources.Load<MummyGenLights>("Prefabs/Effects/MummyGenLight");
        var lights = GameObject.Instantiate(prefab, parent);
        lights.onGenerate = onGenerate;
    }

    private void Update()
    {
        // normalizedTime counts completed loops, so a looping state also ends the effect after its
        // first pass.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
        {
            Hide();
        }
    }

    public void OnGenerate()
    {
        onGenerate?.Invoke();
    }

    /// <summary>
    /// 销毁
    /// </summary>
    private void Hide()
    {
        Destroy(gameObject);
    }
}
