/*
 * A BaseUnit whose SignalToAttack does nothing, so that signal never starts its attack.
 */
using UnityEngine;

public class Dummy : BaseUnit
{
    internal override void SignalToAttack()
    {
    }
}
