using UnityEngine;

namespace Call911.Player
{
    /// <summary>
    /// The player's headquarters.
    /// </summary>
    public class PlayerBase : MonoBehaviour
    {
    }
}
