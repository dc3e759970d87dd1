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
        public string id;
        public string name;
        public string type;
        public float popularity;
        public string poi;
        public string icon;
        public float maxSpeed;
        public float timeToReact = 60f;
        public float opinionResolved = 1f;
        public float opinionIgnored = -1f;

        [XmlIgnore]
        public Sprite iconSprite
        {
            get { return Resources.Load<Sprite>("Icons/Reports/" + icon); }
        }
    }
}
