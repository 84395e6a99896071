// A test relic's component that InputTest switches on and off; it does nothing itself.
using UnityEngine;

public class ArcSystemTest : MonoBehaviour
{
}
