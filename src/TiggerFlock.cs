/*
 * A Flock subtype that adds nothing and keeps Flock's behaviour as it is.
 */
using UnityEngine;

public class TiggerFlock : Flock
{
    
}
