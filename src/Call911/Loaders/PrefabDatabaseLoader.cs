/*
 * Declares an empty MonoBehaviour with no fields or behaviour of its own.
 */
using Call911.Assets;
using UnityEngine;

namespace Call911.Loaders
{
    public class PrefabDatabaseLoader : MonoBehaviour
    {
        
    }
}
