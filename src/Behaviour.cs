/*
 * Declares five behaviour values, numbered zero (follower) through four (boss).
 */
using UnityEngine;

public enum Behaviour
{
    follower,
    sentry,
    roamer,
    shooter,
    boss
}
