using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Call911.Assets;
using Call911.GameLogic;
using Call911.Managers;

namespace Call911.Report
{
    /// <summary>
    /// Makes the duty's reports: from the report types database (Preferences.reportsDB in
    /// Resources), drawn by popularity, one every reportTimesMin to reportTimesMax seconds of game
    /// time.
    /// </summary>
    public class ReportsGenerator
    {
        public Dictionary<string, ReportType> reportTypes = new Dictionary<string, ReportType>();

        private float totalPopularity;
        private float timeToNextReport;

        public ReportsGenerator()
        {
            setPopularities();
        }

        /// <summary>
        /// Every type back to its popularity in the database, for a new duty.
        /// </summary>
        public void setPopularities()
        {
            List<ReportType> types = (List<ReportType>)new XmlSerializer(typeof(List<ReportType>), new XmlRootAttribute(Preferences.reportsDB)).Deserialize(new StringReader(Resources.Load<TextAsset>(Preferences.reportsDB).text));
            reportTypes = types.ToDictionary(type => type.id);
            updatePopularity();
            timeToNextReport = 0f;
        }

        /// <summary>
        /// Takes the popularities set on the types into the draw.
        /// </summary>
        public void updatePopularity()
        {
            totalPopularity = reportTypes.Values.Sum(type => type.popularity);
        }

        /// <summary>
        /// True when the time for the next report has come; the time after it is drawn then.
        /// </summary>
        public bool checkForNewReport()
        {
            LevelData level = GameManager.instance.levelData;
            timeToNextReport -= GameManager.instance.getGameTimeDelta();
            if (timeToNextReport > 0f || totalPopularity <= 0f)
            {
                return false;
            }
            timeToNextReport = Random.Range(level.reportTimesMin, level.reportTimesMax);
            return true;
        }

        /// <summary>
        /// A report of a type drawn with a chance proportional to its popularity.
        /// </summary>
        public ReportInstance getNewRandomReport()
        {
            float draw = Random.Range(0f, totalPopularity);
            foreach (ReportType type in reportTypes.Values)
            {
                draw -= type.popularity;
                if (draw <= 0f && type.popularity > 0f)
                {
                    return new ReportInstance(type);
                }
            }
            return new ReportInstance(reportTypes.Values.Last(type => type.popularity > 0f));
        }

        public ReportInstance newReportByID(string id)
        {
            return new ReportInstance(reportTypes[id]);
        }

        /// <summary>
        /// Hides the searched report in one sector, drawn at random, of a new search area: a marker
        /// report at the area's centre whose scene holds the search, whose base is returned.
        /// </summary>
        public ReportBase createSearch(ReportInstance searched)
        {
            ReportBase hidden = searched.eventScene.reportBase;
            hidden.gameObject.SetActive(false);
            ReportInstance area = newReportByID("rep_searcharea");
            area.address = searched.address;
            area.conversation = searched.conversation;
            int holding = Random.Range(0, SECTORS.Length);
            ReportBase marker = area.createReportBase(hidden.transform.position - SECTORS[holding], true);
            area.eventScene.addElement("SEARCH", new SearchElement(area.eventScene) { searchedReport = hidden });
            marker.searchAreaPanel.gameObject.SetActive(true);
            for (int i = 0; i < SECTORS.Length; i++)
            {
                GameObject sector = PrefabsDatabase.instance.Spawn("SearchSector");
                sector.transform.SetParent(marker.searchAreaPanel, false);
                sector.transform.localPosition = SECTORS[i];
                sector.GetComponentInChildren<SearchCollider>().containsReport = i == holding;
            }
            return marker;
        }

        /// <summary>
        /// Where a search area's sectors lie around its centre.
        /// </summary>
        private static readonly Vector3[] SECTORS = { new Vector3(-4, 4, 0), new Vector3(4, 4, 0), new Vector3(-4, -4, 0), new Vector3(4, -4, 0) };
    }
}
