/*
 * Describes vehicle kinds read from the XML attributes of a type list and the owned vehicles that
 * use them. Each owned vehicle keeps only its type's id and finds the shared VehicleType by that
 * id on every access, so its name and stats come from the loaded list.
 */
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
        [XmlAttribute]
        public string id;
        [XmlAttribute]
        public string name;
        [XmlAttribute]
        public string type;
        [XmlAttribute]
        public string terrain = "ground";
        [XmlAttribute]
        public string icon;
        [XmlIgnore]
        public Sprite iconSpriteBlack;
        [XmlAttribute]
        public int price;
        [XmlAttribute]
        public int maintenance;
        [XmlAttribute]
        public float maxSpeed;
        [XmlAttribute]
        public float acceleration;
        /// <summary>
        /// Defaults to 1 when the attribute is absent.
        /// </summary>
        [XmlAttribute]
        public float speedModif = 1f;
        [XmlAttribute]
        public float armour;
        [XmlAttribute]
        public int maxInTeam;
        [XmlAttribute]
        public int teammembersSeats;
        [XmlAttribute]
        public int criminalsSeats;
        [XmlAttribute]
        public int placesInjuried;
        [XmlAttribute]
        public bool patrols;
        [XmlAttribute]
        public string buffs = string.Empty;

        /// <summary>
        /// The work codes this vehicle helps with, such as SEARCH.
        /// </summary>
        public List<string> getBuff()
        {
            // Splits on spaces and commas and drops empty pieces, so "SEARCH, RESCUE" yields
            // SEARCH and RESCUE, and an empty string yields an empty list.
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
            // The VehicleTypes list is loaded on the first lookup; a null or unknown id gives
            // null.
            get { return TypeDatabase<VehicleType>.get("VehicleTypes", ofTypeId, type => type.id); }
        }

        public override string getName()
        {
            return LocalizationEditor.LEManager.Get(ofType.name);
        }
    }
}
