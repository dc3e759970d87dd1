using UnityEngine;

/// <summary>
/// Marks the panel that holds the extensions window's controls.
/// </summary>
public class PanelShapeComponent : MonoBehaviour
{
}
