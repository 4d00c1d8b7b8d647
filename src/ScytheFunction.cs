/*
 * Orbits its parent around that parent's position, spins the object on its own axis, and schedules
 * its destruction after the Player's scytheDuration plus one second.
 */
using UnityEngine;

public class ScytheFunction : MonoBehaviour
{
    GameObject player;

    public float speed;
    [HideInInspector]
    public float time;

    void Start()
    {
        // Needs a parent with a Player component.
        player = transform.parent.gameObject;
        time = player.GetComponent<Player>().scytheDuration + 1;
    }

    void Update()
    {
        // Gira a foice ao redor do player
        transform.RotateAround(player.transform.position, Vector3.forward, (speed + player.gameObject.GetComponent<Player>().maxBulletSpd)/10);
        Destroy(gameObject, time);

        // Faz a foice girar continuamente
        transform.RotateAround(transform.position, Vector3.forward, 10f);
    }
}
