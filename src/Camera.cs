/*
 * Centres this object on the player's x and y each frame, keeping its own z, and stops once the
 * player is destroyed.
 */
using UnityEngine;

public class Camera : MonoBehaviour
{
    public GameObject player;
    private void Update()
    {
        if (player == null)
            return;
        transform.position = new Vector3(player.transform.position.x,player.transform.position.y, transform.position.z);
    }
}
