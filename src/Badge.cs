using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One achievement in the achievements window.
/// </summary>
public class Badge : MonoBehaviour
{
    public GameObject title;
    public GameObject description;
    public Image imageBadge;
    public GameObject lightEffects;
}
