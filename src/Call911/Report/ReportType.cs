using System;
using System.Xml.Serialization;
using UnityEngine;

namespace Call911.Report
{
    /// <summary>
    /// A kind of report from the report types database: its service (type), how often it comes
    /// (popularity), the kind of place it happens at (poi), its icon, how fast it moves when it
    /// flees, and the opinions and time to react that score it.
    /// </summary>
    [Serializable]
    public class ReportType
    {
        [XmlAttribute]
        public string id;
        [XmlAttribute]
        public string name;
        [XmlAttribute]
        public string type;
        [XmlAttribute]
        public float popularity;
        [XmlAttribute]
        public string poi;
        [XmlAttribute]
        public string icon;
        [XmlAttribute]
        public float maxSpeed;
        [XmlAttribute]
        public float timeToReact = 60f;
        [XmlAttribute]
        public float opinionResolved = 1f;
        [XmlAttribute]
        public float opinionIgnored = -1f;

        [XmlIgnore]
        public Sprite iconSprite
        {
            get { return Resources.Load<Sprite>("Icons/Reports/" + icon); }
        }
    }
}
