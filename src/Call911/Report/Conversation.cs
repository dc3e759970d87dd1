using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Call911.Report
{
    /// <summary>
    /// A call: who rings, the report it places, and how long the operator has to find where it is.
    /// </summary>
    public class Conversation
    {
        public string id;
        public ReportInstance reportInstance;
        public bool rolling;
        public float timeLeftToLocalize;

        /// <summary>
        /// Counts down the time left to locate the call.
        /// </summary>
        public void iterate()
        {
            // pending #9
        }
    }

    /// <summary>
    /// A scripted call of a duty: which conversation, on which duty, in which order, along which
    /// dialogue nodes (null for the generated path).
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
    /// The calls of a level: the scripted ones and the ones generated once, and when the next call
    /// rings.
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
        /// Readies the duty's calls and the time to the first.
        /// </summary>
        public void prepare()
        {
            // pending #9
        }

        /// <summary>
        /// Rings the next call when its time comes.
        /// </summary>
        public void checkConversation()
        {
            // pending #9
        }

        public Conversation getConversation()
        {
            // pending #9
            return null;
        }

        public Conversation loadConversationByID(string id, List<string> nodes = null, bool forceReload = false)
        {
            // pending #9
            return null;
        }
    }
}
