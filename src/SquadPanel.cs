using UnityEngine;

/// <summary>
/// A squad's panel on the management screen.
/// </summary>
public class SquadPanel : MonoBehaviour
{
}
