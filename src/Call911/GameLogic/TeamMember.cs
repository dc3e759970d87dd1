/*
 * Models one hireable squad member: skills, two equipment slots, health through a Fighter, and a
 * non-serialized MemberBehavior that does the on-site work. Salary, fire resistance, marksmanship
 * and task buffs are computed from these on each call. A member belongs to a PoliceSquad through
 * assignedTo, and damage, injury and unassigning all go through that squad, so assignedTo must be
 * set for those calls. Injury takes the member out of the squad, returns them to the unassigned
 * pool and leaves an Injuried element on the scene in their place.
 */
using System;
using UnityEngine;
using Call911.Managers;

namespace Call911.GameLogic
{
    /// <summary>
    /// XmlInclude lets the XML serializer write and read Medic, Fireman and Policeman wherever a
    /// TeamMember is declared.
    /// </summary>
    [Serializable]
    [System.Xml.Serialization.XmlInclude(typeof(Medic))]
    [System.Xml.Serialization.XmlInclude(typeof(Fireman))]
    [System.Xml.Serialization.XmlInclude(typeof(Policeman))]
    public class TeamMember : GameLogicObject, Fightable, IOnSiteElement
    {
        [System.Xml.Serialization.XmlIgnore]
        public static int hpRecoveryPerDuty = 10;

        [NonSerialized]
        [System.Xml.Serialization.XmlIgnore]
        public PoliceSquad assignedTo;

        public EquipmentInstance equipment1;

        public EquipmentInstance equipment2;

        public int salary = 200;

        public float experience;

        public PersonDetails appearance = new PersonDetails();

        public float drivingSkill;

        public Fighter fighter;

        /// <summary>
        /// Not saved. The derived constructors set it, and they also run when an instance is
        /// deserialized from XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string type;

        [NonSerialized]
        [System.Xml.Serialization.XmlIgnore]
        private MemberBehavior behavior = new MemberBehavior();

        public float firstaid;
        public float skill;

        public TeamMember()
        {
            price = 2000;
        }

        /// <summary>
        /// Checks run from strongest to weakest and the first match wins, so a fireman with a
        /// search vest gets 0.65, not 0.5.
        /// </summary>
        internal float getFireResistance()
        {
            if (hasFireSuit())
            {
                return 1f;
            }
            if (hasEquipment("e_firemask"))
                return 0.8f;
            if (hasEquipment("e_searchvest"))
                return 0.65f;
            if (type == "fire")
                return 0.5f;

            return 0.25f;
        }

        public int getSalary()
        {
            float difficultyBoost = 1f;
            if (GameManager.instance.IsExpertDifficulty)
            {
                difficultyBoost = 2f;
            }
            else if (GameManager.instance.levelData.difficulty == 3f)
            {
                difficultyBoost = 1.5f;
            }
            // Rank adds rank/6 to the difficulty factor. A base salary of 200 at rank 3 pays 200 ×
            // 1.5 = 300 normally, 400 at difficulty 3 and 500 on expert, and the cast truncates
            // any fraction.
            return (int)(salary * (appearance.rank / 6f + difficultyBoost));
        }

        internal void moveToInjured()
        {
            unassignThis();
            ManagmentManager.instance.returnMemberToResources(this);
        }

        public void addExperience(float points)
        {
            experience += points;
            int oldRank = appearance.rank;
            // Rank is the number of whole thousands of experience, capped at 6: 2500 gives rank 2
            // and 7400 gives 6.
            appearance.rank = (int)(experience / 1000.0f);
            if (appearance.rank > 6)
            {
                appearance.rank = 6;
            }
            // Logs one event per call even when several ranks are gained at once. A drop caused by
            // negative points also counts as a change.
            if (oldRank != appearance.rank)
            {
                GameManager.instance.levelData.statistics.addTeamMemberEvent(this, TeamMemberEvent.TeamMemberEventType.NEW_LEVEL);
                if (appearance.rank == 6)
                {
                    // Fires only on the call that moves the rank to 6.
                    AchievementManager.instance.unlockAchievement("achiv_advanced");
                }
            }
        }

        public void unassignThis()
        {
            // Needs assignedTo to be set. The squad is updated before the reference is cleared.
            assignedTo.unassignPoliceman(this);
            assignedTo = null;
        }

        public void assignEquipmentToMember(EquipmentInstance equip)
        {
            // Only sets the back-reference; putting the item in equipment1 or equipment2 is left
            // to the caller.
            equip.assignedToPoliceman = this;
        }

        public void unassingEquipmentFromPoliceman(EquipmentInstance equip)
        {
            // Clears whichever slot holds this instance. An item in neither slot only loses its
            // back-reference.
            equip.assignedToPoliceman = null;
            if (equip == equipment1)
            {
                equipment1 = null;
            }
            else if (equip == equipment2)
            {
                equipment2 = null;
            }
        }

        internal bool hasEquipment(string typeId)
        {
            return (equipment1 != null && equipment1.ofTypeId.Equals(typeId)) || (equipment2 != null && equipment2.ofTypeId.Equals(typeId));
        }

        public bool canWork()
        {
            if (fighter.healthPoints < 50)
                return false;

            return true;
        }

        public void notifyIsShotAtBy(Fightable target)
        {
            getBehavior().attackedBy(target);
        }

        public void takeDamage(Fightable shooter, EquipmentInstance weapon)
        {
            // The behaviour reacts to every hit, before the armour roll.
            this.behavior.attackedBy(shooter);
            // The armour of the squad's first vehicle is the chance to ignore a hit: with armour
            // 0.3, about 30 percent of hits do no damage. This needs a squad with at least one
            // vehicle.
            if (UnityEngine.Random.value < assignedTo.vehicles[0].ofType.armour)
            {
                return;
            }
            fighter.takeDamage(shooter, weapon);
        }

        public void shootAt(Fightable target)
        {
            fighter.shootAt(target);
        }

        public float getHealthPoints()
        {
            return fighter.healthPoints;
        }

        public void notifyInjuried()
        {
            makeInjuried();
        }

        /// <summary>
        /// Death takes the same path as heavy injury.
        /// </summary>
        public void notifyDead()
        {
            notifyInjuried();
        }

        private void makeInjuried()
        {
            // Skips members already out of the squad, so the same injury is not handled twice.
            if (!assignedTo.members.Contains(this))
            {
                Debug.LogWarning("Not assigned anymore - not doing");
                return;
            }

            getBehavior().tellOnRadio("officerdown", 5, true);
            this.behavior.scene.reportInstance.addReportEntry(LocalizationEditor.LEManager.Get("afterActionReport.injured_on_duty").Replace("{1}", appearance.name));

            // Members already in the unassigned pool, or in a reinforcement squad, are not added
            // to the pool and keep their equipment.
            if (!GameManager.instance.levelData.unassignedPoliceman.Contains(this)&&!assignedTo.reinforcements)
            {
                ManagmentManager.instance.removeEquipmentsFromMember(this);
                GameManager.instance.levelData.unassignedPoliceman.Add(this);
            }

            unassignThis();

            GameManager.instance.levelData.statistics.addTeamMemberEvent(this, TeamMemberEvent.TeamMemberEventType.HEAVILY_INJURED);

            behavior.leaveReport();
            string name = appearance.name;
            // The Injuried element takes over the same Fighter and current health, gets a random
            // negative hpChange, and points back to this member through whatWasIt.
            Injuried injuried = new Injuried(this.behavior.scene, this.appearance);
            injuried.fighter = this.fighter;
            injuried.setHealthPoints(this.getHealthPoints());
            injuried.hpChange = UnityEngine.Random.Range(-0.05f, -0.5f);
            injuried.whatWasIt = this;
            behavior.scene.addElement(name, injuried);
        }

        public MemberBehavior getBehavior()
        {
            // Rebuilds a missing behaviour and links it to this member, so callers always receive
            // an object; the error log records that the field was empty.
            if (this.behavior == null)
            {
                Debug.LogError("NULL BEHAVIOR!");
                behavior = new MemberBehavior();
                behavior.member = this;
            }
            return behavior;
        }

        public string getText()
        {
            string status = getTooltip();
            if (behavior.state == MemberBehavior.MemberState.FIGHTING)
            {
                status += "\n" + LocalizationEditor.LEManager.Get("unitstatus.FIGHT") + "!";
            }
            else if (behavior.workTarget != null)
            {
                status += "\n" + LocalizationEditor.LEManager.Get("ee.nowresolving").Replace("{1}", behavior.workTarget.getName());
            }
            return status;
        }

        public override string getTooltip()
        {
            String tooltip = appearance.name.ToUpper() + "\n";
            if (fighter.healthPoints < 100 && !GameManager.instance.dutyMode)
            {
                // Outside duty mode, shows how many duty cycles it takes to heal at
                // hpRecoveryPerDuty points per cycle.
                int cycles = (int)System.Math.Ceiling(((100 - fighter.healthPoints) / hpRecoveryPerDuty));
                tooltip += "\n" + LocalizationEditor.LEManager.Get("memberPanel_injured").Replace("{1}", cycles.ToString()) + "\n";
            }

            if (fighter.healthPoints < 100)
            {
                tooltip += "\n" + LocalizationEditor.LEManager.GetLocString("Management.TMemberLabel.Health").Replace("{1}", string.Empty + (int)fighter.healthPoints);
            }
            // Uses getMarksmanship, so night vision can make this line appear for members with no
            // base marksmanship.
            if (getMarksmanship() > 0)
            {
                tooltip += "\n" + LocalizationEditor.LEManager.GetLocString("Management.TMemberLabel.Marksmanship").Replace("{1}", string.Empty + (int)(getMarksmanship() * 100));
            }

            // Driving, efficiencies and salary are left out during duty.
            if (!GameManager.instance.dutyMode)
            {
                tooltip += "\n" + LocalizationEditor.LEManager.GetLocString("Management.TMemberLabel.Driving").Replace("{1}", string.Empty + (int)(drivingSkill * 100));
                tooltip += displayEfficiencies();
                tooltip += "\n" + LocalizationEditor.LEManager.GetLocString("Management.TMemberLabel.Salary").Replace("{1}", string.Empty + getSalary());
            }
            return tooltip;
        }

        private string displayEfficiencies()
        {
            string ret = "\n\n" + LocalizationEditor.LEManager.GetLocString("Management.TMemberLabel.Performance") + "\n";
            ret += getEffFor("CRIMINAL");
            ret += getEffFor("INJURED");
            ret += getEffFor("INJURED.HEAVY");
            ret += getEffFor("FIRE");
            ret += getEffFor("TECH");
            ret += getEffFor("SEARCH");
            return ret;
        }

        private string getEffFor(string code)
        {
            float eff = getBehavior().getEfficiencyFor(code);
            // Only positive efficiencies produce a line, formatted with two decimals.
            if (eff > 0)
                return LocalizationEditor.LEManager.GetLocString("eff." + code).Replace("{1}", eff.ToString("n2")) + "\n";

            return string.Empty;
        }

        public OnSiteElementUI getRelatedElem()
        {
            if (getBehavior() != null && getBehavior().workTarget != null)
            {
                return getBehavior().workTarget.iconObject;
            }
            return null;
        }

        public bool hasVest()
        {            
            return hasEquipment("e_vest") || hasEquipment("e_riotcont");
        }

        public bool hasFireSuit()
        {
            return hasEquipment("e_firesuit");            
        }

        public override void buyThisType()
        {
            // Moves a recruit into the unassigned members and off the recruitable list.
            ManagmentManager.instance.addUnassignedMember(this);
            GameManager.instance.levelData.recruitablePoliceman.Remove(this);
        }

        internal float getBuffFor(string code)
        {
            float ret = 0;

            // Each slot whose bonus text occurs in code adds 0.5. Codes containing "INJURED",
            // including "INJURED.HEAVY", also add firstaid, and "TECH" codes add skill. A medic
            // with firstaid 0.8 and one matching item gets 1.3.
            ret += getBuffFrom(equipment1, code);
            ret += getBuffFrom(equipment2, code);

            if (code.Contains("INJURED"))
            {
                ret += firstaid;
            }

            if (code.Contains("TECH"))
            {
                ret += skill;
            }

            return ret;
        }

        private float getBuffFrom(EquipmentInstance equipment, string code)
        {
            if (equipment != null)
            {
                if (code.Contains(equipment.ofType.bonus))
                {
                    return 0.5f;
                }
            }
            return 0;
        }

        public override string getName()
        {
            return appearance.name;
        }

        public EquipmentInstance getWeapon()
        {
            // Slot 1 wins when both slots hold weapons.
            if (equipment1!=null && equipment1.isWeapon())
            {
                return equipment1;
            }
            if (equipment2 != null && equipment2.isWeapon())
            {
                return equipment2;
            }
            return null;
        }

        public void tryToResolve(EventElement eventElement)
        {
            getBehavior().tryToResolve(eventElement);
        }

        public OnSiteElementUI getOnSiteElement()
        {
            return fighter.fightIcon;
        }

        public OnSiteElementUI getFightingElem()
        {
            // Null when there is no shooting target.
            if (behavior.shootTarget != null)
            {
                return behavior.shootTarget.getOnSiteElement();
            }
            return null;
        }

        public float getMarksmanship()
        {
            // Night vision adds 0.25, capped at 1, without changing the stored value: 0.6 becomes
            // 0.85 and 0.9 becomes 1.
            float marksmanship = this.fighter.marksmanship;
            if (hasEquipment("e_nightvision"))
            {
                float addMrk = 0.25f;
                if (marksmanship + addMrk > 1f)
                {
                    marksmanship = 1f;
                }
                else
                    marksmanship += addMrk;
            }
            return marksmanship;
        }
    }
}
