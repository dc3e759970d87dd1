using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Call911.Police;

namespace Call911.GameLogic
{
    /// <summary>
    /// Vehicles and the members who man them, placed at a point on the map (longitude in x,
    /// latitude in y). On duty, uiElement is the unit on the map.
    /// </summary>
    [Serializable]
    public class Squad
    {
        public int squadNo;
        public Vector2 assignedToPlace;
        public List<PoliceVehicleInstance> vehicles = new List<PoliceVehicleInstance>();
        public List<TeamMember> members = new List<TeamMember>();

        [XmlIgnore]
        public PoliceBase uiElement;
    }
}
