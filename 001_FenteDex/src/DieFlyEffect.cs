using UnityEngine;

/// <summary>
/// Marker component of the user's model for the death effect; it carries no state of its own.
/// </summary>
public class DieFlyEffect : MonoBehaviour
{
}
