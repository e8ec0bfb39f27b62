/*
 * Plays the game-start sound when the first collider whose name contains Block enters the trigger,
 * then destroys its own object so this happens only once.
 */
using UnityEngine;

public class BottomCollider : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.name.Contains("Block"))
        {
            SoundManager.GameBeginSound();
            enabled = false;
            Destroy(gameObject);
        }
    }
} 
