using System;
using System.Xml.Serialization;
using UnityEngine;

namespace Call911.GameLogic
{
    /// <summary>
    /// A kind of equipment: bonus names the work codes it helps with, weapon damage is its hit in
    /// a fight (0 for no weapon).
    /// </summary>
    public class EquipmentType
    {
        [XmlAttribute]
        public string id;
        [XmlAttribute]
        public string name;
        [XmlAttribute]
        public int price;
        [XmlAttribute]
        public string bonus = string.Empty;
        [XmlAttribute]
        public float weapon;
    }

    [Serializable]
    public class EquipmentInstance : GameLogicObject
    {
        public string ofTypeId;

        [XmlIgnore]
        public TeamMember assignedToPoliceman;

        [XmlIgnore]
        public EquipmentType ofType
        {
            get { return TypeDatabase<EquipmentType>.get("EquipmentTypes", ofTypeId, type => type.id); }
        }

        public bool isWeapon()
        {
            return ofType.weapon > 0;
        }

        public override string getName()
        {
            return LocalizationEditor.LEManager.Get(ofType.name);
        }
    }
}
