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

        /// <summary>
        /// Hits with the owner's marksmanship as the chance.
        /// </summary>
        public void shootAt(Fightable target)
        {
            target.notifyIsShotAtBy(owner);
            if (UnityEngine.Random.value < owner.getMarksmanship())
            {
                target.takeDamage(owner, owner.getWeapon());
            }
        }

        /// <summary>
        /// The weapon's damage, or 5 bare-handed; below 30 health the owner is heavily injured,
        /// at 0 dead.
        /// </summary>
        public void takeDamage(Fightable shooter, EquipmentInstance weapon)
        {
            bool wasUp = healthPoints >= 30f;
            healthPoints -= weapon == null ? 5f : weapon.ofType.weapon;
            if (healthPoints <= 0f)
            {
                owner.notifyDead();
            }
            else if (healthPoints < 30f && wasUp)
            {
                owner.notifyInjuried();
            }
        }
    }
}
