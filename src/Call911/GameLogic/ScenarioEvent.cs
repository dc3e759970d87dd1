using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LocalizationEditor;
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
        /// Warns, while the duty gets ready, that the event is coming: once, after the loader.
        /// </summary>
        public IEnumerator closingWarning()
        {
            if (!warningBeforeStart)
            {
                yield break;
            }
            warningBeforeStart = false;
            while (TipManager.instance.loader.activeSelf || TipManager.instance.loaderMobile.activeSelf)
            {
                yield return null;
            }
            PopUpManager.instance.displayPopUp(LEManager.Get("popup.message.event_warning"));
        }

        /// <summary>
        /// Rings the event's calls one after another: each rings delay seconds of game time after
        /// the last call is over, while the duty lasts. A first call given rings before them.
        /// </summary>
        public IEnumerator playConversations(Conversation first, float delay)
        {
            if (first != null)
            {
                dutyConversations.Insert(0, first);
            }
            GameManager game = GameManager.instance;
            while (dutyConversations.Count > 0 && game.timeLeft > 0f)
            {
                while (game.newCallButton.ringing != null || game.isRollingConversation())
                {
                    yield return null;
                }
                yield return waitByGameplayTime(delay);
                Conversation next = dutyConversations[0];
                dutyConversations.RemoveAt(0);
                game.newCallButton.newCall(next);
            }
        }

        /// <summary>
        /// Brings reports of the event's types around its report, within radius of it: every
        /// interval seconds of game time, with the chance spawnChance gives for the squads on site,
        /// while the report is on the map.
        /// </summary>
        public IEnumerator spawnAround(ReportBase centre, float radius, float interval)
        {
            ReportInstance host = centre.reportInstance;
            while (GameManager.instance.reportList.Contains(centre) && centre.reportInstance == host)
            {
                yield return waitByGameplayTime(interval);
                if (UnityEngine.Random.value < spawnChance(host, host.eventScene.getSquads().ToArray()))
                {
                    spawnNear(centre, radius);
                }
            }
        }

        /// <summary>
        /// A new report of one of the event's types on a road within radius of the centre.
        /// </summary>
        protected ReportBase spawnNear(ReportBase centre, float radius)
        {
            ReportInstance report = GameManager.instance.reportGenerator.newReportByID(eventsTypes[UnityEngine.Random.Range(0, eventsTypes.Length)]);
            Vector2 place = new Vector2(centre.transform.position.x + UnityEngine.Random.Range(-radius, radius), centre.transform.position.y + UnityEngine.Random.Range(-radius, radius));
            ReportBase reportBase = report.createReportBase(ReportBase.getNearestPath(place), false);
            report.address = report.setAdress(UnityEngine.Random.Range(100, 300).ToString(), GameManager.instance.cityData.getWayNameFor(report.lat, report.lon));
            return reportBase;
        }

        /// <summary>
        /// Takes the event's report off the map, with no score.
        /// </summary>
        public void removeEventReport(ReportInstance report)
        {
            GameManager.instance.destroyReportWithoutStats(report);
        }

        /// <summary>
        /// The window of an event's report that has no caller: noTalk opens it on site, noActions
        /// stops it offering answers, and noTime stops its time to react.
        /// </summary>
        public void setEventWindow(ReportInstance report, bool noTalk, bool noActions, bool noTime)
        {
            report.showReportWindow();
            if (noTalk)
            {
                report.reportWindow.showReportDetailsPanel();
            }
            report.reportWindow.talkDetailsPanel.enabled = !noActions;
            report.ignorable = report.ignorable && !noTime;
            report.hideReportWindow();
        }

        /// <summary>
        /// A new event of the id (event_bigfire, event_blizzard or event_concert), or null.
        /// </summary>
        public static ScenarioEvent getEventByID(string id)
        {
            switch (id)
            {
                case "event_bigfire":
                    return new ScenarioEventBigfire();
                case "event_blizzard":
                    return new ScenarioEventBlizzard();
                case "event_concert":
                    return new ScenarioEventConcert();
            }
            return null;
        }

        public static bool isBlizzard()
        {
            return GameManager.instance.levelData.scenarioEvent is ScenarioEventBlizzard;
        }

        /// <summary>
        /// Marks the report on the map with the icon (Icons/Reports/ in Resources).
        /// </summary>
        public static void setEventIcon(ReportInstance report, iconType icon)
        {
            report.eventScene.reportBase.GetComponent<ReportVisual>().icon.sprite = Resources.Load<Sprite>("Icons/Reports/" + icon);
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
}
