/*
 * Exposes an actor's info, follower and behaviour components through properties that find each one
 * on the GameObject at first use and cache it in a private field through GetReference.
 */
using UnityEngine;
using Call911.Follower;

namespace Call911.General
{
    public class BaseLivingThing : MonoBehaviour, IActor
    {
        private IInfo info;
        private BaseFollower follower;
        private IBehaviour behaviour;

        public IInfo Info { get { return gameObject.GetReference(ref info); } }
        public BaseFollower Follower { get { return gameObject.GetReference(ref follower); } }
        public IBehaviour Behaviour { get { return gameObject.GetReference(ref behaviour); } }
    }
}
