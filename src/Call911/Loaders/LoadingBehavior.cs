/*
 * Declares an empty MonoBehaviour with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Call911.Loaders
{
    public class LoadingBehavior : MonoBehaviour
    {

    }
}
