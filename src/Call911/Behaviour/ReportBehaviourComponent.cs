using UnityEngine;
using Call911.General;

namespace Call911.Behaviour
{
    /// <summary>
    /// What a report does on the map: waits, flees (ONRUN) or is being resolved.
    /// </summary>
    public class ReportBehaviourComponent : MonoBehaviour, IBehaviour
    {
        public const string STATE_WAIT = "WAIT";
        public const string STATE_ONRUN = "ONRUN";
        public const string STATE_RESOLVING = "RESOLVING";

        private string state = STATE_WAIT;

        public string getStateName()
        {
            return state;
        }

        public void startResolving()
        {
            state = STATE_RESOLVING;
        }
    }
}
