using UnityEngine;
using Call911.Follower;
using Call911.GameLogic;
using Call911.General;
using Call911.Managers;

namespace Call911.Behaviour
{
    /// <summary>
    /// What a report does on the map: waits, flees (ONRUN) from road node to road node, or is
    /// being resolved.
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

        /// <summary>
        /// Flees at full speed to random places of the road network, one after another.
        /// </summary>
        public void run()
        {
            state = STATE_ONRUN;
            GroundFollower follower = GetComponent<GroundFollower>();
            follower.speed = follower.maxSpeed;
            CityData city = GameManager.instance.cityData;
            MapPoint[] places = new System.Collections.Generic.List<Way>(city.ways.Values).ConvertAll(way => way.points[Random.Range(0, way.points.Count)]).ToArray();
            MapPoint place = places[Random.Range(0, places.Length)];
            follower.GoTo(GameManager.instance.mapPointToVect(place), () =>
            {
                if (state == STATE_ONRUN)
                {
                    run();
                }
            });
        }

        public void startResolving()
        {
            state = STATE_RESOLVING;
        }
    }
}
