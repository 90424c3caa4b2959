using UnityEngine;

/// <summary>
/// Spins the coin it sits on about its upright axis, half a turn a second, while enabled.
/// </summary>
public class Animated : MonoBehaviour
{
    void Update()
    {
        transform.Rotate(new Vector3(0, 1, 0), Time.deltaTime * 180);
    }
}
