/*
 * Building kinds and placed buildings: a placed building stores only its type id and coordinates,
 * and its type, map point and localized name are worked out from them on each read.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

namespace Call911.GameLogic
{
    /// <summary>
    /// A kind of building the player can own, such as a station.
    /// </summary>
    public class InfrastructureType
    {
        [XmlAttribute]
        public string id;
        [XmlAttribute]
        public string name;
        [XmlAttribute]
        public int price;
        [XmlAttribute]
        public string iconName;

        [XmlIgnore]
        public Sprite icon
        {
            get { return getSprite(); }
        }

        public Sprite getSprite()
        {
            // Loads the sprite anew on every read; Resources.Load gives null when no sprite of
            // that name is under Icons/Infrastructure.
            return Resources.Load<Sprite>("Icons/Infrastructure/" + iconName);
        }
    }

    /// <summary>
    /// A building placed at a point of the map.
    /// </summary>
    [Serializable]
    public class InfrastructureInst : GameLogicObject
    {
        public string ofTypeId;
        public double lat;
        public double lon;

        [XmlIgnore]
        public InfrastructureType ofType
        {
            // Looked up on every read, matching ofTypeId against each type's id.
            get { return TypeDatabase<InfrastructureType>.get("InfrastructureTypes", ofTypeId, type => type.id); }
        }

        [XmlIgnore]
        public MapPoint mp
        {
            // A fresh MapPoint each read, so changing it does not move the building; only lat and
            // lon are saved.
            get { return new MapPoint { lat = lat, lon = lon }; }
        }

        public override string getName()
        {
            return LocalizationEditor.LEManager.Get(ofType.name);
        }
    }
}
