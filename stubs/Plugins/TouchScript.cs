// Stand-in for the TouchScript plug-in (TouchScript.Gestures): a press gesture that the host's
// tap (Press) sets off while it is enabled; no touch screen is read.
using System;
using UnityEngine;

namespace TouchScript.Gestures
{
    public class PressGesture : MonoBehaviour
    {
        public event EventHandler<EventArgs> Pressed;

        /// <summary>
        /// The host's part: a finger pressed on the gesture's object.
        /// </summary>
        public void Press()
        {
            if (enabled && Pressed != null)
            {
                Pressed(this, EventArgs.Empty);
            }
        }
    }
}
