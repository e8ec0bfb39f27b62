using UnityEngine;

public class RotateAnimation : MonoBehaviour
{
    public float speed = -75f;

    float lastTime;

    bool isCancled;

    // Start is called before the first frame update
    void Start()
    {
        lastTime = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update()
    {
        if(isCancled)
            return;

        // Uses real time so spinning is unaffected by timeScale; this value is seconds since the
        // last frame.
        float elapsed = Time.realtimeSinceStartup - lastTime;
        // Speed is degrees per second; negative values turn the other way.
        transform.Rotate(transform.forward * (elapsed * speed));
        lastTime = Time.realtimeSinceStartup;
    }

    public void StopAnim()
    {
        isCancled = true;
    }
}
