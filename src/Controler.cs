/*
 * Holds the shared game state. It links itself to the player, picks the nearest registered enemy
 * as the shooting target each frame, and runs the survival timer whose minutes scale enemy life,
 * speed and damage. It also shows the win or lose button. Enemies add themselves to allEnemies and
 * remove themselves on death, while Player reads target and allEnemies and calls CleanUp when it
 * dies.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Controler : MonoBehaviour
{
    public GameObject Player;
    public Camera Camera; 
    public Player playerComponent;
    public List<GameObject> allEnemies = new List<GameObject>();
    public GameObject winButton;
    public GameObject LoseButton;
    public TextMeshProUGUI timer;
    public Transform target;
    public int minutes;
    private float time;

    private void Start()
    {
        // Player has no controler until this call, and Player.Update dereferences it.
        playerComponent = Player.GetComponent<Player>();
        playerComponent.SetControler(this);
        minutes = 0;
        time = 0;
       
    }
    private void Update()
    {
        // Player compares equal to null once it is destroyed, which stops targeting and freezes
        // the timer.
        if (Player != null)
        {
            target = GetClosestEnemy(allEnemies);
            TimerCounter();
        } 
        // This check runs every frame, even after the player dies. Enemies still in their spawn
        // freeze are not in the list yet.
        if (allEnemies.Count == 0)
        {
            winButton.SetActive(true);
        }
    }
    private void TimerCounter() {     
        time = Time.deltaTime + time;
        // The timer rolls over past 60 s, so 61.5 s becomes minute 1 plus 1.5 s. Enemy reads
        // minutes to scale its stats.
        if (time > 60)
        {
            minutes = minutes + 1;
            time = time - 60;
        }

        // Seconds are truncated and padded to two digits, so 1 minute 5.7 seconds shows as 1:05.
        timer.text = minutes + ":" + ((int)time).ToString("00");
    }
    Transform GetClosestEnemy(List<GameObject> enemies)
    {
        Transform bestTarget = null;
        // Squared distances keep the same order as distances without a square root. An empty list
        // returns null, and on a tie the earlier enemy stays the target.
        float closestDistanceSqr = Mathf.Infinity;
        Vector3 currentPosition = Player.transform.position;
        foreach (GameObject potentialTarget in enemies)
        {
            Vector3 directionToTarget = potentialTarget.transform.position - currentPosition;
            float dSqrToTarget = directionToTarget.sqrMagnitude;
            if (dSqrToTarget < closestDistanceSqr)
            {
                closestDistanceSqr = dSqrToTarget;
                bestTarget = potentialTarget.transform;
            }
        }

        return bestTarget;
    }
    public void CleanUp()
    {
        for (int i = 0; i < allEnemies.Count; i++)
        {
            allEnemies[i].GetComponent<Enemy>().CleanPlayer();
        }
        LoseButton.SetActive(true);
    }
    public void SceneChange(int i)
    {
        SceneManager.LoadScene(i);
    }

}
