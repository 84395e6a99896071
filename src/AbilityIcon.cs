/*
 * Unity component that only holds a StylesUnlocks value, with no behavior of its own.
 */
using UnityEngine;

public class AbilityIcon : MonoBehaviour {
    public StylesUnlocks _styleAssociated;
}
