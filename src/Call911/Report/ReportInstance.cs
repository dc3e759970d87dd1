using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Call911.Assets;
using Call911.GameLogic;
using Call911.Managers;

namespace Call911.Report
{
    /// <summary>
    /// One report on duty: its type, place and address, the call that placed it, its scene on site,
    /// its window, the time left to react and how it ended.
    /// </summary>
    public class ReportInstance
    {
        public enum ResolveType
        {
            NONEYET,
            RESOLVED,
            NOREACTION,
            ERROR
        }

        public ReportType ofType;
        public double lat;
        public double lon;
        public string address = string.Empty;
        public Conversation conversation;
        public EventScene eventScene;
        public ReportWindow reportWindow;
        public float timeLeftToReact;
        public float finalOpinion;
        public ResolveType wayResolved = ResolveType.NONEYET;
        public bool ignorable = true;
        public bool inCentre;
        public bool randLocation = true;
        /// <summary>
        /// The units sent to the report.
        /// </summary>
        public List<Police.PoliceBase> assigned = new List<Police.PoliceBase>();
        public List<string> reportEntries = new List<string>();

        public ReportInstance(ReportType ofType)
        {
            this.ofType = ofType;
            timeLeftToReact = ofType.timeToReact;
        }

        /// <summary>
        /// Counts down the time to react while no squad is on site. A report left too long fails
        /// with its ignore opinion, unless it can't be ignored.
        /// </summary>
        public void iterate(float deltaTime)
        {
            if (!ignorable || wayResolved != ResolveType.NONEYET || eventScene.getSquads().Count > 0)
            {
                return;
            }
            timeLeftToReact -= deltaTime;
            if (timeLeftToReact <= 0f)
            {
                ReactionIgnore();
                wayResolved = ResolveType.NOREACTION;
                eventScene.reportBase.failReport();
            }
        }

        public float getIgnoreOpinion()
        {
            return ofType.opinionIgnored;
        }

        /// <summary>
        /// Nobody came: the report takes its ignore opinion.
        /// </summary>
        public void ReactionIgnore()
        {
            finalOpinion = getIgnoreOpinion();
        }

        /// <summary>
        /// Puts the report on the map at the position; unless silent it also joins the new
        /// reports.
        /// </summary>
        public ReportBase createReportBase(Vector3 position, bool silent)
        {
            Vector2 place = GameManager.instance.VectToLatLon(position.x, position.y);
            lon = place.x;
            lat = place.y;
            return silent ? GameManager.instance.createReportBase(this) : GameManager.instance.addReport(this);
        }

        public void makeScene(ReportBase reportBase)
        {
            eventScene = new EventScene(this) { reportBase = reportBase };
            eventScene.fillForType(ofType.type);
        }

        /// <summary>
        /// Takes a random place on a road, at least minDistance and at most maxDistance hundredths
        /// of half the map's diagonal from its centre (any road place if none is), with an address.
        /// </summary>
        public void randSafeLocation(int maxDistance, int minDistance)
        {
            CityData city = GameManager.instance.cityData;
            double halfDiagonal = Math.Sqrt(Math.Pow((city.xmax - city.xmin) * city.lonFactor, 2) + Math.Pow((city.ymax - city.ymin) * city.latFactor, 2)) / 2;
            List<Way> roads = new List<Way>(city.ways.Values);
            for (int tries = 0; tries < 50; tries++)
            {
                Way road = roads[UnityEngine.Random.Range(0, roads.Count)];
                int from = UnityEngine.Random.Range(0, road.points.Count - 1);
                double along = UnityEngine.Random.value;
                lat = road.points[from].lat + (road.points[from + 1].lat - road.points[from].lat) * along;
                lon = road.points[from].lon + (road.points[from + 1].lon - road.points[from].lon) * along;
                double fromCentre = Math.Sqrt(Math.Pow((lon - (city.xmin + city.xmax) / 2) * city.lonFactor, 2) + Math.Pow((lat - (city.ymin + city.ymax) / 2) * city.latFactor, 2));
                if (fromCentre >= halfDiagonal * minDistance / 100 && fromCentre <= halfDiagonal * maxDistance / 100)
                {
                    break;
                }
            }
            address = setAdress(UnityEngine.Random.Range(100, 300).ToString(), city.getWayNameFor(lat, lon));
        }

        /// <summary>
        /// Takes the place of the given kind nearest the city's centre (a road's if there is none
        /// of that kind), with an address.
        /// </summary>
        public void getLatLonCentre(string poi)
        {
            CityData city = GameManager.instance.cityData;
            double centreLat = (city.ymin + city.ymax) / 2, centreLon = (city.xmin + city.xmax) / 2;
            List<MapPoint> places;
            if (poi == null || !city.POIs.TryGetValue(poi, out places))
            {
                places = new List<MapPoint>();
                foreach (Way way in city.ways.Values)
                {
                    places.AddRange(way.points);
                }
            }
            MapPoint nearest = places[0];
            foreach (MapPoint place in places)
            {
                if (Math.Abs(place.lat - centreLat) + Math.Abs(place.lon - centreLon) < Math.Abs(nearest.lat - centreLat) + Math.Abs(nearest.lon - centreLon))
                {
                    nearest = place;
                }
            }
            lat = nearest.lat;
            lon = nearest.lon;
            address = setAdress(UnityEngine.Random.Range(100, 300).ToString(), city.getWayNameFor(lat, lon));
        }

        /// <summary>
        /// Places the report at the city's centre, as getLatLonCentre, and puts it on the map.
        /// </summary>
        public void setInCityCentre(string poi)
        {
            getLatLonCentre(poi);
            createReportBase(GameManager.instance.latLonToVect(lat, lon), true);
        }

        /// <summary>
        /// A call about something near another report: within distance degrees of it.
        /// </summary>
        public void setCallNextToReport(ReportBase report, float distance)
        {
            randLocation = false;
            lat = report.reportInstance.lat + UnityEngine.Random.Range(-distance, distance);
            lon = report.reportInstance.lon + UnityEngine.Random.Range(-distance, distance);
            address = setAdress(UnityEngine.Random.Range(100, 300).ToString(), GameManager.instance.cityData.getWayNameFor(lat, lon));
        }

        /// <summary>
        /// The street address: house number and street name.
        /// </summary>
        public string setAdress(string number, string street)
        {
            return number + " " + street;
        }

        /// <summary>
        /// Every unit sent or on site leaves the report, says why on the radio and patrols again.
        /// </summary>
        public void detachAllAsigned(string reason)
        {
            assigned.Concat(eventScene.getSquads().Select(squad => squad.uiElement)).Distinct().Where(unit => unit != null).ToList().ForEach(unit => detach(unit, reason));
        }

        /// <summary>
        /// The unit leaves the report, back on patrol, saying why on the radio.
        /// </summary>
        public void detach(Police.PoliceBase unit, string reason)
        {
            leave(unit);
            unit.behaviour.targetReport = null;
            unit.behaviour.statePatrol.setActive();
            unit.tellOnRadio(reason, 2);
        }

        /// <summary>
        /// The unit is no longer sent to the report nor on its site, and its members stop their
        /// work there.
        /// </summary>
        public void leave(Police.PoliceBase unit)
        {
            unit.squad.members.ForEach(member => member.getBehavior().leaveReport());
            assigned.Remove(unit);
            eventScene.getSquads().Remove(unit.squad);
        }

        /// <summary>
        /// A line of the report's after-action report.
        /// </summary>
        public void addReportEntry(string entry)
        {
            reportEntries.Add(entry);
        }

        public bool isRollingConversation()
        {
            return conversation != null && conversation.rolling;
        }

        public void removeFromQueue()
        {
            GameManager.instance.removeFromQueue(this);
        }

        public void showReportWindow()
        {
            if (reportWindow == null)
            {
                reportWindow = PrefabsDatabase.instance.Spawn("ReportWindow").GetComponent<ReportWindow>();
                reportWindow.transform.SetParent(GameManager.instance.dutyUI.transform, false);
                reportWindow.report = this;
            }
            reportWindow.gameObject.SetActive(true);
            // With no call going on, the window shows what happens on site.
            if (!isRollingConversation())
            {
                reportWindow.showReportDetailsPanel();
            }
        }

        public void hideReportWindow()
        {
            if (reportWindow != null)
            {
                reportWindow.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The report's icon on the map and in its panel, from its type.
        /// </summary>
        public void refreshIcon()
        {
            eventScene.reportBase.GetComponent<ReportVisual>().icon.sprite = ofType.iconSprite;
        }
    }
}
