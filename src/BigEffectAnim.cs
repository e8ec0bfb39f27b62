/*
 * Hides the star particle object once more than half a second of frame time has passed since this
 * component started updating, then stops counting.
 */
using UnityEngine;

public class BigEffectAnim : MonoBehaviour
{
    public ParticleSystem star;

    private float timer = 0;
    private bool isClose = false;
	
    void Update()
    {
        if(!isClose)
        {
            timer += Time.deltaTime;
            if(timer > 0.5f)
            {
                star.gameObject.SetActive(false);
                isClose = true;
            }
        }	
    }
}
