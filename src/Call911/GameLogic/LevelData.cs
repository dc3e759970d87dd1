using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using Call911.General;
using Call911.Report;
using Call911.Managers;

namespace Call911.GameLogic
{
    /// <summary>
    /// One city's game: money, staff, squads, buildings, difficulty and timings, the statistics of
    /// the current duty and of all duties, and the scenario that runs in it.
    /// </summary>
    [Serializable]
    public class LevelData
    {
        [XmlIgnore]
        public static bool isCareer;
        [XmlIgnore]
        public static CareerModes careerMode;

        public string cityId;
        public int cash;
        public int baseIncome;
        public float difficulty = 1f;
        public float callTimesMin = 30f;
        public float callTimesMax = 60f;
        public float reportTimesMin = 10f;
        public float reportTimesMax = 30f;
        public bool answerCalls = true;
        public int endCityAfterDuties;
        public int succeedDutyInRow;
        public ScenarioEndConditions endConditions;
        public List<PoliceSquad> squads = new List<PoliceSquad>();
        public List<TeamMember> unassignedPoliceman = new List<TeamMember>();
        public List<TeamMember> recruitablePoliceman = new List<TeamMember>();
        public List<InfrastructureInst> infrastructure = new List<InfrastructureInst>();
        public List<string> buyableEquipent = new List<string>();
        public List<string> buyableVehicle = new List<string>();
        public List<string> generatedFaces = new List<string>();
        public List<EventLog> eventsLog = new List<EventLog>();
        public string scenarioEventid;
        public ScenarioConversations scenarioConversations = new ScenarioConversations();
        public LevelStatistics statistics = new LevelStatistics();
        public LevelStatistics globalStatistics = new LevelStatistics();

        [XmlIgnore]
        public ScenarioEvent scenarioEvent;

        public void addCash(int amount)
        {
            cash += amount;
        }

        /// <summary>
        /// Every member's salary, in squads and waiting unassigned.
        /// </summary>
        public int getSalaries()
        {
            return squads.SelectMany(squad => squad.members).Concat(unassignedPoliceman).Sum(member => member.getSalary());
        }

        public int getVehiclesMaintenance()
        {
            return squads.SelectMany(squad => squad.vehicles).Sum(vehicle => vehicle.ofType.maintenance);
        }

        /// <summary>
        /// The scenario events of the add-ons bought and used: the concert of Every Life Matters,
        /// the big fire and the blizzard of Search and Rescue.
        /// </summary>
        public List<string> getPossibleEvents()
        {
            List<string> events = new List<string>();
            if (Singleton<GameContent>.instance.hasDLCELM())
            {
                events.Add("event_concert");
            }
            if (Singleton<GameContent>.instance.hasDLCSaR())
            {
                events.Add("event_bigfire");
                events.Add("event_blizzard");
            }
            return events;
        }

        /// <summary>
        /// Runs the scenario event of this duty, if any.
        /// </summary>
        public void checkScenarioEvent()
        {
            if (scenarioEvent != null)
            {
                scenarioEvent.iterate();
            }
        }

        /// <summary>
        /// Where the city's game is kept: chapter careers under Stories, daily routines under
        /// Career, anything else as the single city's last duty.
        /// </summary>
        public static string savePath(string cityId)
        {
            if (isCareer && careerMode == CareerModes.CHAPTER)
            {
                return Path.Combine(Application.persistentDataPath, "Stories", cityId + ".xml");
            }
            if (isCareer && careerMode == CareerModes.DAILYROUTINE)
            {
                return Path.Combine(Application.persistentDataPath, "Career", cityId + ".xml");
            }
            return PlayerProfileManager.oneCityLastSave(cityId);
        }

        /// <summary>
        /// The city's saved game, or a new one from the city's level data in Resources (the
        /// default city's for a city that has none).
        /// </summary>
        public static LevelData load(string cityId)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(LevelData));
            LevelData level;
            if (File.Exists(savePath(cityId)))
            {
                using (StreamReader reader = new StreamReader(savePath(cityId)))
                {
                    level = (LevelData)serializer.Deserialize(reader);
                }
            }
            else
            {
                level = fromResources(cityId);
            }
            foreach (PoliceSquad squad in level.squads)
            {
                squad.members.ForEach(member => member.assignedTo = squad);
                squad.vehicles.ForEach(vehicle => vehicle.assignedTo = squad);
            }
            return level;
        }

        /// <summary>
        /// The city's level data as the game ships it in Resources (the default city's for a city
        /// that has none).
        /// </summary>
        public static LevelData fromResources(string cityId)
        {
            TextAsset data = Resources.Load<TextAsset>("Levels/" + cityId) ?? Resources.Load<TextAsset>("Levels/150921582");
            LevelData level = (LevelData)new XmlSerializer(typeof(LevelData)).Deserialize(new StringReader(data.text));
            level.cityId = cityId;
            return level;
        }

        public void SaveXML()
        {
            string path = savePath(cityId);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (StreamWriter writer = new StreamWriter(path))
            {
                new XmlSerializer(typeof(LevelData)).Serialize(writer, this);
            }
        }
    }

    /// <summary>
    /// What a duty, or all duties so far, came to.
    /// </summary>
    [Serializable]
    public class LevelStatistics
    {
        public int chapter;
        public int dutiesDone;
        public int dutiesOneCityMode;
        public float reputation;
        public float maxReputationToGet;
        public int financialAwards;
        public int reportsDoneTotal;
        public int unresolvedReports;
        public int criminalsCatched;
        public int injuriedInHospital;
        public int firstAidGiven;
        public int death;
        public int ticketsGivenTotal;
        public int ticketsGivenTotalValue;
        public bool overtime;

        [XmlIgnore]
        public List<ReportInstance> removedReports = new List<ReportInstance>();
        [XmlIgnore]
        public List<TeamMemberEvent> teamMemberEvents = new List<TeamMemberEvent>();

        public void addTeamMemberEvent(TeamMember member, TeamMemberEvent.TeamMemberEventType type)
        {
            teamMemberEvents.Add(new TeamMemberEvent(member, type));
        }

        /// <summary>
        /// The reputation the duty's reports could have given, had each been handled at its best.
        /// </summary>
        public float getMaxDutyReputation()
        {
            return removedReports.Sum(report => report.ofType.opinionResolved);
        }

        /// <summary>
        /// Reputation won as a whole percent of the reputation there was to get; 0 when there was
        /// none.
        /// </summary>
        public int getEfficiency(float maxReputation)
        {
            return (int)(reputation * 100f).SafeDiv(maxReputation);
        }
    }

    [Serializable]
    public class ScenarioEndConditions
    {
        public float reputationBorder;
        public int efficiency;

        /// <summary>
        /// The city is won once all duties together reached the reputation border.
        /// </summary>
        public bool checkReputation()
        {
            return GameManager.instance.levelData.globalStatistics.reputation >= reputationBorder;
        }
    }
}
