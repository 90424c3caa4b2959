/*
 * Plays a short pickup effect and then removes the object: for 0.3 s it moves up and to the right
 * while shrinking slightly, then destroys its GameObject.
 */
using UnityEngine;

public class FadeOut : MonoBehaviour
{
    private float duration = .3f;

    void Update()
    {
        if (duration > 0)
        {
            transform.position += new Vector3(Time.deltaTime * 30, Time.deltaTime * 20, 0);
            transform.localScale = transform.localScale * (1 - Time.deltaTime * .1f);
            duration -= Time.deltaTime;
            if (duration <= 0)
            {
                Destroy(gameObject);
            }
        }
    }
}
