using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Summons a ring of scythes, then blocks new rings until the recharge wait ends and a new ring is
/// summoned on its own.
/// </summary>
public class SpawnScythe : MonoBehaviour
{
    public int scythQnt; // Quantidade de foices que o jogador pode spawnar
    public GameObject foice; // Prefab da foice

    public Transform player;
    private float spawnRadius = 3f;

    private bool charging;

    public void SpawnScythesFunc()
    {
        Player script = player.gameObject.GetComponent<Player>();
        if (!charging)
        {
            if (scythQnt > 0)
            {

                // With shotNumberMax 2 and scythQnt 3, four scythes are spawned. Zero here makes
                // angleStep infinite.
                int spawnQnt = script.shotNumberMax + scythQnt - 1;

                // An attackRange of 3 puts every scythe on the player's position.
                spawnRadius = player.gameObject.GetComponent<Player>().attackRange - 3;

                float angle = 0f; // Variável para calcular a posição angular das foices
                float angleStep = 2f * Mathf.PI / spawnQnt; // Intervalo angular entre cada foice

                float time = 0;

                for (int i = 0; i < spawnQnt; i++)
                {
                    // Calcula a posição da foice com base nas coordenadas polares
                    float x = Mathf.Cos(angle);
                    float y = Mathf.Sin(angle);
                    Vector2 polarPosition = new Vector2(x, y);

                    // Calcula a posição da foice ao redor do player
                    Vector2 foicePosition = (Vector2)transform.position + (polarPosition * spawnRadius);

                    // Cria uma instância da foice na posição calculada
                    GameObject spawnedFoice = Instantiate(foice, foicePosition, Quaternion.identity);

                    // Atualiza o ângulo para a próxima foice
                    angle += angleStep;

                    // Parenting must happen before the scythe's Start runs, because it reads its
                    // parent's Player.
                    spawnedFoice.GetComponent<ScytheFunction>().transform.parent = gameObject.transform;

                    // The ring's lifetime, as ScytheFunction.Start sets it.
                    time = script.scytheDuration + 1;
                }
                StartCoroutine(RechargeTimeCounter(time));
            }
        }
    }

    private IEnumerator RechargeTimeCounter(float time)
    {
        charging = true;
        // Higher bulletCooldownMod shortens the recharge. A zero mod gives an infinite wait.
        yield return new WaitForSeconds(time / player.GetComponent<Player>().bulletCooldownMod);
        charging = false;
        SpawnScythesFunc();
    }

}
