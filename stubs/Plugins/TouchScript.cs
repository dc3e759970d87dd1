// Stand-in for the TouchScript plug-in (TouchScript.Gestures): the game only turns the press
// gesture on and off, and no touches are recognised.
using UnityEngine;

namespace TouchScript.Gestures
{
    public class PressGesture : MonoBehaviour
    {
    }
}
