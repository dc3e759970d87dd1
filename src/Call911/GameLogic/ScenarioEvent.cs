using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Call911.Managers;
using Call911.Report;

namespace Call911.GameLogic
{
    /// <summary>
    /// A scenario event of an add-on city, such as a big fire, a blizzard or a concert. It runs on
    /// the duties it lists: it may warn before it starts, starts toStart seconds of game time into
    /// the duty, plays its own calls and brings more reports of its own types.
    /// </summary>
    public abstract class ScenarioEvent
    {
        public enum iconType
        {
            scenarioEvent
        }

        public List<int> duties = new List<int>();
        public List<Conversation> dutyConversations = new List<Conversation>();
        public string[] eventsTypes = new string[0];
        public float toStart;
        public bool roll = true;
        public bool warningBeforeStart;

        public virtual void iterate()
        {
        }

        public virtual void generateOnDeploy()
        {
        }

        public virtual void loadEventConversations()
        {
        }

        /// <summary>
        /// The chance of a new element around a report of the event, given the squads on site.
        /// </summary>
        public virtual float spawnChance(ReportInstance reportInstance, Squad[] squadsOnSite)
        {
            return 0f;
        }

        /// <summary>
        /// Warns, while the duty gets ready, that the event is coming.
        /// </summary>
        public IEnumerator closingWarning()
        {
            // pending #12
            yield break;
        }

        /// <summary>
        /// Rings the event's calls one after another, waiting between them.
        /// </summary>
        public IEnumerator playConversations(Conversation first, float delay)
        {
            // pending #12
            yield break;
        }

        /// <summary>
        /// Brings reports of the event's types around its report, with the chances spawnChance
        /// gives.
        /// </summary>
        public IEnumerator spawnAround(ReportBase centre, float radius, float interval)
        {
            // pending #12
            yield break;
        }

        public void removeEventReport(ReportInstance report)
        {
            // pending #12
        }

        public void setEventWindow(ReportInstance report, bool noTalk, bool noActions, bool noTime)
        {
            // pending #12
        }

        public static ScenarioEvent getEventByID(string id)
        {
            // pending #12
            return null;
        }

        public static bool isBlizzard()
        {
            return GameManager.instance.levelData.scenarioEvent is ScenarioEventBlizzard;
        }

        public static void setEventIcon(ReportInstance report, iconType icon)
        {
            // pending #12
        }

        /// <summary>
        /// Waits for the given seconds of game time, which stops while the game is paused.
        /// </summary>
        public static IEnumerator waitByGameplayTime(float seconds)
        {
            while (seconds > 0f)
            {
                seconds -= GameManager.instance.getGameTimeDelta();
                yield return null;
            }
        }
    }

    /// <summary>
    /// A scenario event with weather: the atmosphere and clouds over the map.
    /// </summary>
    public abstract class ScenarioCloudEvent : ScenarioEvent
    {
        public GameObject atmosphereVarious;
        public GameObject clouds;
    }

    public partial class ScenarioEventBigfire
    {
        /// <summary>
        /// More fires start around the big one while it grows.
        /// </summary>
        IEnumerator spawnMoreFires()
        {
            // pending #12
            yield break;
        }
    }
}
