using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Call911.GameLogic;
using Call911.Managers;

namespace Call911.Report
{
    /// <summary>
    /// A step of a call's dialogue: what the caller says, and the operator's answers to it.
    /// </summary>
    public class ConversationNode
    {
        [XmlAttribute]
        public string id;
        [XmlAttribute]
        public string caller;
        [XmlAttribute]
        public string answers = string.Empty;

        /// <summary>
        /// The answers; a step that names none is answered with OK.
        /// </summary>
        public string[] getAnswers()
        {
            string[] given = answers.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            return given.Length > 0 ? given : new[] { "OK" };
        }
    }

    /// <summary>
    /// A call of the conversations database (Preferences.conversationsDB in Resources): the report
    /// it places, whether at the city's centre, whether it rings at random (generic) and only once
    /// in a city, and its dialogue.
    /// </summary>
    public class ConversationType
    {
        private static Dictionary<string, ConversationType> all;

        [XmlAttribute]
        public string id;
        [XmlAttribute]
        public string report;
        [XmlAttribute]
        public bool generic;
        [XmlAttribute]
        public bool once;
        [XmlAttribute]
        public bool inCentre;
        /// <summary>
        /// The name the fire of its report takes on site, when the call names it (the megafire).
        /// </summary>
        [XmlAttribute]
        public string fire;
        /// <summary>
        /// The caller's voice clip in the calls bundle, when the call has one.
        /// </summary>
        [XmlAttribute]
        public string audio;
        [XmlElement("node")]
        public List<ConversationNode> nodes = new List<ConversationNode>();

        public static Dictionary<string, ConversationType> database(bool reload = false)
        {
            if (all == null || reload)
            {
                List<ConversationType> types = (List<ConversationType>)new XmlSerializer(typeof(List<ConversationType>), new XmlRootAttribute(Preferences.conversationsDB)).Deserialize(new StringReader(Resources.Load<TextAsset>(Preferences.conversationsDB).text));
                all = types.ToDictionary(type => type.id);
            }
            return all;
        }
    }

    /// <summary>
    /// A call: who rings, the report it places, its dialogue, and how long until the call is
    /// traced and its report shows on the map.
    /// </summary>
    public class Conversation
    {
        public string id;
        public string audio;
        public RandomPerson caller;
        public ReportInstance reportInstance;
        public List<ConversationNode> path = new List<ConversationNode>();
        public int step;
        public bool rolling;
        public bool answered;
        public bool failed;
        public float timeLeftToLocalize = 20f;

        /// <summary>
        /// The dialogue's step now, or null once it is over.
        /// </summary>
        public ConversationNode current
        {
            get { return step < path.Count ? path[step] : null; }
        }

        /// <summary>
        /// The operator answered; after the last step the call ends and the game speed returns.
        /// </summary>
        public void answer()
        {
            step++;
            if (current == null && rolling)
            {
                rolling = false;
                GameManager.instance.SetTimeSpeedMx(GameManager.instance.lastTimeSpeed, false);
            }
        }

        /// <summary>
        /// Counts down the time left to trace an answered call; once traced, its report shows on
        /// the map, a missing person's as a search area.
        /// </summary>
        public void iterate()
        {
            timeLeftToLocalize -= GameManager.instance.getGameTimeDelta();
            if (timeLeftToLocalize <= 0f)
            {
                GameManager.instance.unlocalizedCalls.Remove(this);
                reportInstance.createReportBase(GameManager.instance.latLonToVect(reportInstance.lat, reportInstance.lon), true);
                if (reportInstance.ofType.type == "search")
                {
                    GameManager.instance.reportGenerator.createSearch(reportInstance);
                }
            }
        }
    }

    /// <summary>
    /// A scripted call of a duty: which conversation, on which duty, in which order, along which
    /// dialogue nodes (null for the whole dialogue).
    /// </summary>
    [Serializable]
    public class ConversationSpec
    {
        public string id;
        public int dutyNo;
        public int order;
        public List<string> nodes;

        public ConversationSpec()
        {
        }

        public ConversationSpec(string id, int dutyNo, int order, List<string> nodes)
        {
            this.id = id;
            this.dutyNo = dutyNo;
            this.order = order;
            this.nodes = nodes;
        }
    }

    /// <summary>
    /// The calls of a level: the scripted ones of each duty and the ones generated once, and when
    /// the next call rings, every callTimesMin to callTimesMax seconds of game time.
    /// </summary>
    [Serializable]
    public class ScenarioConversations
    {
        public List<ConversationSpec> conversationsSpec = new List<ConversationSpec>();
        public List<string> generatedOnceCalls = new List<string>();

        [XmlIgnore]
        public List<Conversation> conversations = new List<Conversation>();
        [XmlIgnore]
        public float timeToNextCall;

        /// <summary>
        /// Readies this duty's scripted calls, in order, and the time to the first call.
        /// </summary>
        public void prepare()
        {
            LevelData level = GameManager.instance.levelData;
            conversations = conversationsSpec.Where(spec => spec.dutyNo == level.globalStatistics.dutiesDone).OrderBy(spec => spec.order).Select(spec => loadConversationByID(spec.id, spec.nodes)).ToList();
            timeToNextCall = UnityEngine.Random.Range(level.callTimesMin, level.callTimesMax);
        }

        /// <summary>
        /// While no call rings or goes on, rings the next scripted call, or a generic one, when its
        /// time comes.
        /// </summary>
        public void checkConversation()
        {
            GameManager game = GameManager.instance;
            if (game.newCallButton.ringing != null || game.isRollingConversation())
            {
                return;
            }
            timeToNextCall -= game.getGameTimeDelta();
            if (timeToNextCall <= 0f)
            {
                Conversation next = conversations.Count > 0 ? conversations[0] : getConversation();
                conversations.Remove(next);
                game.newCallButton.newCall(next);
                timeToNextCall = UnityEngine.Random.Range(game.levelData.callTimesMin, game.levelData.callTimesMax);
            }
        }

        /// <summary>
        /// A generic call, not one of those that ring once and rang already.
        /// </summary>
        public Conversation getConversation()
        {
            List<ConversationType> generic = ConversationType.database().Values.Where(type => type.generic && !(type.once && generatedOnceCalls.Contains(type.id))).ToList();
            return generic.Count == 0 ? null : loadConversationByID(generic[UnityEngine.Random.Range(0, generic.Count)].id);
        }

        /// <summary>
        /// A new call of the database's conversation, along the given nodes or its whole dialogue,
        /// with a caller not yet used in the level; forceReload reads the database again first.
        /// </summary>
        public Conversation loadConversationByID(string id, List<string> nodes = null, bool forceReload = false)
        {
            ConversationType type = ConversationType.database(forceReload)[id];
            ReportInstance report = GameManager.instance.reportGenerator.newReportByID(type.report);
            report.inCentre = type.inCentre;
            report.makeScene(null);
            if (type.fire != null)
            {
                report.eventScene.addElement(type.fire, report.eventScene.elements["fire"]);
                report.eventScene.elements.Remove("fire");
            }
            RandomPersonDatabase.Load();
            Conversation call = new Conversation
            {
                id = id,
                audio = type.audio,
                reportInstance = report,
                caller = RandomPersonDatabase.instance.getRandomPerson(),
                path = nodes == null ? type.nodes.ToList() : nodes.Select(node => type.nodes.First(known => known.id == node)).ToList()
            };
            report.conversation = call;
            return call;
        }
    }
}
