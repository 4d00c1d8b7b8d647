/*
 * Adds nothing to Enemy, so it uses Enemy's behaviour unchanged.
 */
using UnityEngine;

public class HorseElite : Enemy
{
}
