using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Call911.GameLogic
{
    /// <summary>
    /// A kind of vehicle: what service it belongs to (type), where it drives (terrain: ground or
    /// air), its speed, seats and buffs.
    /// </summary>
    public class VehicleType
    {
        public string id;
        public string name;
        public string type;
        public string terrain = "ground";
        public string icon;
        [XmlIgnore]
        public Sprite iconSpriteBlack;
        public int price;
        public int maintenance;
        public float maxSpeed;
        public float acceleration;
        public float speedModif = 1f;
        public float armour;
        public int maxInTeam;
        public int teammembersSeats;
        public int criminalsSeats;
        public int placesInjuried;
        public bool patrols;
        public string buffs = string.Empty;

        /// <summary>
        /// The work codes this vehicle helps with, such as SEARCH.
        /// </summary>
        public List<string> getBuff()
        {
            return new List<string>(buffs.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }

    [Serializable]
    public class PoliceVehicleInstance : GameLogicObject
    {
        public string ofTypeId;

        [XmlIgnore]
        public Squad assignedTo;

        [XmlIgnore]
        public VehicleType ofType
        {
            get { return TypeDatabase<VehicleType>.get("VehicleTypes", ofTypeId, type => type.id); }
        }

        public override string getName()
        {
            return LocalizationEditor.LEManager.Get(ofType.name);
        }
    }
}
