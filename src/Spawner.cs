/*
 * Repeatedly spawns a random prefab from enemies at a random point within spawnArea around this
 * object and hands each one the shared controler. The delay between spawns shortens as
 * controler.minutes grows. The coroutine restarts itself to keep looping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Spawner : MonoBehaviour
{
    [SerializeField] Controler controler;

    public List<GameObject> enemies = new(); //lista para o range de enemies do spawner

    public Vector2 spawnArea; //distancia da spawn area
    public float spawnSpeed; //tempo do spawn

    void Awake()
    {
        gameObject.GetComponent<Enemy>().SetControler(controler);
    }

    void Start()
    {
        StartCoroutine(spawnTimer());
    }

    IEnumerator spawnTimer()
    {
        int random = Random.Range(0, enemies.Count);

        var randomY = Random.Range(transform.position.y + spawnArea.y, transform.position.y + (spawnArea.y * -1));
        var randomX = Random.Range(transform.position.x + spawnArea.x, transform.position.x + (spawnArea.x * -1));
        Instantiate(enemies[random], new Vector3(randomX, randomY), Quaternion.identity).GetComponent<Enemy>().SetControler(controler);

        if (controler.minutes > 0)
        {
            // For example, spawnSpeed 6 at 2 minutes waits 6 / 3 = 2 seconds.
            yield return new WaitForSeconds(spawnSpeed / (1+controler.minutes));
        }
        else
        {
            yield return new WaitForSeconds(spawnSpeed);
        }

        StartCoroutine(spawnTimer());
    }
}
