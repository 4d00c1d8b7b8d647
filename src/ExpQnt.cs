/*
 * Stores the experience one orb is worth, which Player adds to currentExp when it grabs the orb.
 */
using UnityEngine;

public class ExpQnt : MonoBehaviour
{
    public int expNum;
}
