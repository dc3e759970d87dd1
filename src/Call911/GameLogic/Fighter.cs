using System;
using System.Xml.Serialization;

namespace Call911.GameLogic
{
    /// <summary>
    /// Anyone who can take part in a fight.
    /// </summary>
    public interface Fightable
    {
        void takeDamage(Fightable shooter, EquipmentInstance weapon);

        void notifyIsShotAtBy(Fightable shooter);

        void notifyInjuried();

        void notifyDead();

        float getMarksmanship();

        EquipmentInstance getWeapon();

        OnSiteElementUI getOnSiteElement();
    }

    /// <summary>
    /// Something or someone on site that team members deal with.
    /// </summary>
    public interface IOnSiteElement
    {
        string getName();
    }

    /// <summary>
    /// A fighter's health and aim.
    /// </summary>
    [Serializable]
    public class Fighter
    {
        public float healthPoints = 100f;
        public float marksmanship;

        [XmlIgnore]
        public Fightable owner;
        [XmlIgnore]
        public OnSiteElementUI fightIcon;

        public Fighter()
        {
        }

        public Fighter(Fightable owner)
        {
            this.owner = owner;
        }

        public void shootAt(Fightable target)
        {
            // pending #10
        }

        public void takeDamage(Fightable shooter, EquipmentInstance weapon)
        {
            // pending #10
        }
    }
}
