/*
 * Runs the level-up upgrade choice. RandomizeChoice rolls three distinct upgrades out of thirteen,
 * with random magnitudes and a one-in-ten rare roll, and writes each into a card's text and
 * picture. The cards open on level-up or with E, and keys 1 to 3 call UpgradeStat, which spends a
 * skill point to change fields on Player and then rolls a fresh set. chosenMods, rarityPlace, text
 * and textObject share the card slot index 0 to 2, while textObject[3] is a reminder shown only
 * when the cards are hidden and points remain.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Randomizer : MonoBehaviour
{
    /// <summary>
    /// These are the magnitudes rolled for the current offer. The percentage values are whole
    /// numbers and are divided by 100 when applied.
    /// </summary>
    private float bulletDmgMod;
    private float bulletCooldownMod;
    private float bulletSpeedMod;
    private float attackRangeMod;
    private float maxPierce;
    private float playerSpeedMod;
    private float grabRangeMod;
    private float BaseBulletDmgIncrease;
    private float BaseLifePlayerMod;
    private int lifePlayerMod;
    /// <summary>
    /// Holds the upgrade ids (0 to 12) of the three offered cards in slot order, so chosenMods[k]
    /// is what key k + 1 buys.
    /// </summary>
    private List<int> chosenMods = new List<int>();
    /// <summary>
    /// These are the inclusive bounds for most rolled percentages; for example, 5 and 15 give 5 to
    /// 15%.
    /// </summary>
    public int minModChange;
    public int maxModChange;
    public TextMeshProUGUI skillPointText;
    public GameObject playerObject;
    public List<TextMeshProUGUI> text = new List<TextMeshProUGUI>();
    public List<GameObject> textObject = new List<GameObject>();
    public List<Sprite> Artes = new List<Sprite>();
    /// <summary>
    /// Holds the rarity roll per card slot, where 0 marks a rare card that applies its effect
    /// twice.
    /// </summary>
    public List<int> rarityPlace = new List<int>();
    private Player player;
    /// <summary>
    /// Counts how often the Scythe count card has been offered. While it is 0, the Scythe time card
    /// cannot appear.
    /// </summary>
    private int scytheCheck;
    private bool switchedOn;
    private int rarity;
    public void Start()
    {
        // This rolls an offer before player is assigned, which works because RandomizeChoice does
        // not use player.
        RandomizeChoice();
        player = playerObject.GetComponent<Player>();
        for (int i = 0; i < textObject.Count; i++)
        {
            textObject[i].SetActive(false);
        }
        textObject[3].SetActive(false);
        scytheCheck = 0;

    }
    private void Update()
    {
        skillPointText.text = "Talent Points: " + player.skillPoints.ToString();
        if (Input.GetKeyDown(KeyCode.E))
        {
            // E flips the cards. switchedOn is also set by textSwitcher(true) and reset by
            // UpgradeStat, so the next E press goes the right way.
            switchedOn = !switchedOn;
            textSwitcher(switchedOn);
        }
        // The keys act only while card slot 1 is showing, which stands for the whole set being
        // open.
        if (Input.GetKeyDown(KeyCode.Alpha1) && textObject[1].activeSelf)
        {
            UpgradeStat(0);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2) && textObject[1].activeSelf)
        {
            UpgradeStat(1);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3) && textObject[1].activeSelf)
        {
            UpgradeStat(2);
        }

    }
    public void textSwitcher(bool state)
    {
        if (state == true)
        {
            // Shows one object per text entry, then forces the reminder off in case it is among
            // them.
            for (int i = 0; i < text.Count; i++)
            {
                textObject[i].SetActive(true);
            }
            textObject[3].SetActive(false);
            switchedOn = true;
        }
        else
        {
            for (int i = 0; i < text.Count; i++)
            {
                textObject[i].SetActive(false);
            }
            // Closing the cards leaves the reminder on only while unspent points remain.
            if (player.skillPoints > 0)
            {
                textObject[3].SetActive(true);
            }
            else
            {
                textObject[3].SetActive(false);
            }

        }
    }
    /// <summary>
    /// Called at Start and after each purchase, this fills text, the card sprites, chosenMods and
    /// rarityPlace for slots 0 to 2.
    /// </summary>
    public void RandomizeChoice()
    {

        // Integer Random.Range excludes its top value. Damage rolls minModChange − 5 to
        // maxModChange − 5 and the others roll minModChange to maxModChange, so bounds of 5 and 15
        // give 0–10 and 5–15.
        bulletDmgMod = Random.Range(minModChange - 5, maxModChange - 4);
        bulletCooldownMod = Random.Range(minModChange, maxModChange + 1);
        bulletSpeedMod = Random.Range(minModChange, maxModChange + 1);
        attackRangeMod = Random.Range(minModChange, maxModChange + 1);
        playerSpeedMod = Random.Range(minModChange, maxModChange + 1);
        grabRangeMod = Random.Range(minModChange, maxModChange + 1);
        // Max life (2 to 5) and base damage (1 to 2) ignore the inspector bounds.
        lifePlayerMod = Random.Range(2,6);
        BaseBulletDmgIncrease = Random.Range(1, 3);
        // After a full offer the list holds three ids, so it is emptied before the next set is
        // rolled.
        if (chosenMods.Count >= 3)
        {
            chosenMods.Clear();
        }

        int i = 0;
        do
        {
            // A rarity of 0 means rare, a one-in-ten chance per card.
            rarity = Random.Range(0, 10);
            // Ids run from 0 to 12. While no Scythe count card has been offered, a Scythe time
            // roll of 12 becomes 11.
            int tempRand = Random.Range(0, 13);
            if (scytheCheck == 0 && tempRand == 12)
            {
                tempRand = 11;
            }
            // This is written on every attempt, so a rejected duplicate's roll is overwritten and
            // the slot keeps the rarity of its accepted upgrade.
            rarityPlace[i] = rarity;
            // Duplicates are retried and i advances only on a new id, so the loop ends with three
            // distinct ids in slots 0 to 2.
            if (!chosenMods.Contains(tempRand))
            {
                chosenMods.Add(tempRand);
                switch (tempRand)
                {
                    case 0:
                        text[i].text = "Increase damage by " + bulletDmgMod.ToString() + "%";
                        // Each card picture sits on the text's parent Image and is chosen by
                        // upgrade id, so Artes needs one sprite for every id from 0 to 12.
                        text[i].transform.parent.gameObject.GetComponent<Image>().sprite = Artes[tempRand];
                        if (rarity == 0)
                        {
                            // The rare text shows the doubled value, which UpgradeStat applies by
                            // adding the bonus twice.
                            text[i].text = "Rare! Increase damage by " + (bulletDmgMod*2).ToString() + "%!";
                        }
                        break;
                    case 1:
                        text[i].text = "Increase Attack Speed " + bulletCooldownMod.ToString() + "%";
                        text[i].transform.parent.gameObject.GetComponent<Image>().sprite = Artes[tempRand];
                        if (rarity == 0)
                        {
                            text[i].text = "Rare! Increase Attack Speed " + (bulletCooldownMod*2).ToString() + "%!";
                        }
                        break;
                    case 2:
                        text[i].text = "Increase bullet speed " + bulletSpeedMod.ToString() + "%!";
                        text[i].transform.parent.gameObject.GetComponent<Image>().sprite = Artes[tempRand];
                        if (rarity == 0)
                        {
                            text[i].text = "Rare! Increase bullet speed by " + (bulletSpeedMod*2).ToString() + "%!";
                        }
                        break;
                    case 3:
                        text[i].text = "Increase regen by 1";
                        text[i].transform.parent.gameObject.GetComponent<Image>().sprite = Artes[tempRand];
                        if (rarity == 0)
                        {
                            text[i].text = "Rare! Increase regen by 2!";
                        }
                        break;
                    case 4:
                        text[i].text = "Increase pierce by 1";
                        text[i].transform.parent.gameObject.GetComponent<Image>().sprite = Artes[tempRand];
                        if (rarity == 0)
                        {
                            text[i].text = "Rare! Increase pierce by 2!";
                        }
                        break;
                    case 5:
                        text[i].text = "Increase speed " + playerSpeedMod.ToString() + "%";
                        text[i].transform.parent.gameObject.GetComponent<Image>().sprite = Artes[tempRand];
                        if (rarity == 0)
                        {
                            text[i].text = "Rare! Increase speed " + (playerSpeedMod*2).ToString()+ " % ";
                        }
                        break;
                    case 6:
                        text[i].text = "Increase exp grab range " + grabRangeMod.ToString() + "%";
                        text[i].transform.parent.gameObject.GetComponent<Image>().sprite = Artes[tempRand];
                        if (rarity == 0)
                        {
                            text[i].text = "Rare!  Increase exp grab range " + (grabRangeMod*2).ToString() + " % ";
                        }
                        break;
                    case 7:
                        text[i].text = "Increase max life " + lifePlayerMod.ToString();
                        text[i].transform.parent.gameObject.GetComponent<Image>().sprite = Artes[tempRand];
                        if (rarity == 0)
                        {
                            text[i].text = "Rare! Increase max life " + (lifePlayerMod*2).ToString();
                        }
                        break;
                    case 8:
                        text[i].text = "Increase base damage by " + BaseBulletDmgIncrease.ToString();
                        text[i].transform.parent.gameObject.GetComponent<Image>().sprite = Artes[tempRand];
                        if (rarity == 0)
                        {
                            text[i].text = "Rare! Increase base damage by " + (BaseBulletDmgIncrease*2).ToString();
                        }
                        break;
                    case 9:
                        text[i].text = "Increase shot number by 1";
                        text[i].transform.parent.gameObject.GetComponent<Image>().sprite = Artes[tempRand];
                        if (rarity == 0)
                        {
                            text[i].text = "Rare! Increase shot number by 2";
                        }
                        break;
                    case 10:
                        text[i].text = ("Increase defense + " + 1.ToString());
                        text[i].transform.parent.gameObject.GetComponent<Image>().sprite = Artes[tempRand];
                        if (rarity == 0)
                        {
                            text[i].text = "Rare! Increase defense + 2!";
                        }
                        break;
                    case 11:
                        text[i].text = ("Increase Scythe count by " + 1.ToString());
                        text[i].transform.parent.gameObject.GetComponent<Image>().sprite = Artes[tempRand];
                        // This is counted when the card is offered, not when it is bought, and it
                        // unlocks the Scythe time card for later rolls.
                        scytheCheck++;
                        if (rarity == 0)
                        {
                            text[i].text = "Rare! Increase Scythe count by 2!";
                        }
                        break;
                    case 12:
                        text[i].text = ("Increase Scythe time by 0.5 seconds");
                        text[i].transform.parent.gameObject.GetComponent<Image>().sprite = Artes[tempRand];
                        if (rarity == 0)
                        {
                            text[i].text = "Rare! Increase Scythe time by 1 seconds!";
                        }
                        break;

                        

                }
                i++;
            }
        }while(chosenMods.Count < 3);


            

    }
    /// <summary>
    /// choice is the card slot, 0 to 2, chosen with keys 1 to 3.
    /// </summary>
    public void UpgradeStat(int choice)
    {
        // Without a point nothing changes: the offer stays and no reroll happens.
        if (player.skillPoints > 0)
        {
            switch (chosenMods[choice])
            {
                case 0:
                    // The percent becomes a fraction: a rolled 10 adds 0.1 to the multiplier, or
                    // 0.2 if the card is rare.
                    player.bulletDmgMod += bulletDmgMod / 100;
                    if (rarityPlace[choice] == 0)
                    {
                        player.bulletDmgMod += bulletDmgMod / 100;
                    }
                    break;
                case 1:
                    // Player divides the reload time by this value, so raising it from 1 to 1.1
                    // cuts a 1 s reload to about 0.91 s.
                    player.bulletCooldownMod += bulletCooldownMod / 100;
                    if (rarityPlace[choice] == 0)
                    {
                        player.bulletCooldownMod += bulletCooldownMod / 100;
                    }
                    break;
                case 2:
                    player.bulletSpeedMod += bulletSpeedMod / 100;
                    if (rarityPlace[choice] == 0)
                    {
                        player.bulletSpeedMod += bulletSpeedMod / 100;
                    }
                    break;
                case 3:
                    // Only the first regen level starts Player's self-repeating regen coroutine;
                    // later levels just shorten its wait.
                    if(player.regenLvl == 0) {
                        player.StartRegen();
                    }
                    player.regenLvl ++;
                    if (rarityPlace[choice] == 0)
                    {
                        player.regenLvl++;
                    }
                    break;
                case 4:
                    // Each point of pierce lets a bullet damage one more enemy.
                    player.maxPierce ++;
                    if (rarityPlace[choice] == 0)
                    {
                        player.maxPierce++;
                    }
                    break;
                case 5:
                    player.playerSpeedMod += playerSpeedMod / 100;
                    if (rarityPlace[choice] == 0)
                    {
                        player.playerSpeedMod += playerSpeedMod / 100;
                    }
                    break;
                case 6:
                    player.grabRangeMod += grabRangeMod / 100;
                    if (rarityPlace[choice] == 0)
                    {
                        player.grabRangeMod += grabRangeMod / 100;
                    }
                    break;
                case 7:
                    // Max life rises by the roll, doubled if the card is rare, but current life
                    // heals by the roll only once.
                    player.lifePlayerMax += lifePlayerMod;
                    if (rarityPlace[choice] == 0)
                    {
                        player.lifePlayerMax += lifePlayerMod;
                    }
                    player.RestoreHp(lifePlayerMod);
                    break;
                case 8:
                    player.bulletDamage += BaseBulletDmgIncrease;
                    if (rarityPlace[choice] == 0)
                    {
                        player.bulletDamage += BaseBulletDmgIncrease;
                    }
                    break;
                case 9:
                    // shotNumber also rises once, so the current burst gains a shot without
                    // waiting for a reload.
                    player.shotNumberMax ++;
                    if (rarityPlace[choice] == 0)
                    {
                        player.shotNumberMax++;
                    }
                    player.shotNumber++;
                    break;
                case 10:
                    // Defense feeds the divisor 1 + defense / 15 in Player.PlayerDamage.
                    player.defense ++;
                    if (rarityPlace[choice] == 0)
                    {
                        player.defense++;
                    }
                    break;
                case 11:
                   
                    // This goes through Player, which increments scythQnt on its SpawnScythe
                    // component.
                    player.IncreaseScythCount();
                    if (rarityPlace[choice] == 0)
                    {
                        player.IncreaseScythCount();
                    }
                    break;
                case 12:
                    player.scytheDuration += 0.5f;
                    if (rarityPlace[choice] == 0)
                    {
                        // The rare doubling gives 1 s in total, which matches the rare card text.
                        player.scytheDuration += 0.5f;
                    }
                    break;
            }
            // The reroll happens before the point is spent, so a fresh offer is ready whether or
            // not points remain.
            RandomizeChoice();
            player.skillPoints--;
            // At zero points the cards close and switchedOn resets, so the next E press opens them
            // again.
            if (player.skillPoints <= 0)
            {
                for (int i = 0; i < text.Count; i++)
                {
                    textObject[i].SetActive(false);
                }
                switchedOn = false;
            }
        }
        
    }
}
