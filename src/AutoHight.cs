/*
 * Each frame, keeps this object at the vertical offset from the player that was measured in Start;
 * x and z stay unchanged.
 */
using UnityEngine;

public class AutoHight : MonoBehaviour
{
    float offset;

    private void Start()
    {
        offset = transform.position.y - GameCenter.instance.Player.transform.position.y;
    }

    private void Update()
    {
        transform.position = new Vector3(transform.position.x, GameCenter.instance.Player.transform.position.y + offset, transform.position.z);
    }
}
