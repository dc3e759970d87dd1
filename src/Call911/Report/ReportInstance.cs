using System;
using System.Collections.Generic;
using UnityEngine;
using Call911.GameLogic;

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

        public ReportInstance(ReportType ofType)
        {
            this.ofType = ofType;
            timeLeftToReact = ofType.timeToReact;
        }

        /// <summary>
        /// Counts down the time to react; a report left too long fails.
        /// </summary>
        public void iterate(float deltaTime)
        {
            // pending #7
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

        public ReportBase createReportBase(Vector3 position, bool ignoreOwnPlace)
        {
            // pending #7
            return null;
        }

        public void makeScene(ReportBase reportBase)
        {
            // pending #10
        }

        /// <summary>
        /// Takes a random safe place on a road, at least minDistance and at most maxDistance (in
        /// hundredths of the city's size) from the centre.
        /// </summary>
        public void randSafeLocation(int maxDistance, int minDistance)
        {
            // pending #7
        }

        public void getLatLonCentre(string poi)
        {
            // pending #9
        }

        public void setInCityCentre(string poi)
        {
            // pending #12
        }

        public void setCallNextToReport(ReportBase report, float distance)
        {
            // pending #9
        }

        /// <summary>
        /// The street address: house number and street name.
        /// </summary>
        public string setAdress(string number, string street)
        {
            return number + " " + street;
        }

        public void detachAllAsigned(string reason)
        {
            // pending #10
        }

        public void addReportEntry(string entry)
        {
            // pending #10
        }

        public bool isRollingConversation()
        {
            return conversation != null && conversation.rolling;
        }

        public void removeFromQueue()
        {
            Managers.GameManager.instance.removeFromQueue(this);
        }

        public void showReportWindow()
        {
            // pending #7
        }

        public void hideReportWindow()
        {
            // pending #7
        }

        public void refreshIcon()
        {
            // pending #11
        }
    }
}
