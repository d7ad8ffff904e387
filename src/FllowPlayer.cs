/*
 * Keeps this object at the offset from the Player-tagged object that it had at start, moving it
 * every physics step.
 */
using UnityEngine;

public class FllowPlayer : MonoBehaviour
{
    private Vector3 offsetPos;

    private GameObject playerGo;

    void Start()
    {
        playerGo = GameObject.FindGameObjectWithTag("Player");
        offsetPos = transform.position - playerGo.transform.position;
    }

    private void FixedUpdate()
    {
        transform.position = offsetPos + playerGo.transform.position;
    }
}
