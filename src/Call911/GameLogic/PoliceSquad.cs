/*
 * Models a police squad built on Squad: it picks a squad number and radio voice, accepts vehicles
 * and members, and derives capacities, speed and a search multiplier from them. A vehicle may join
 * only an empty squad, or match the first vehicle's type while under that type's team limit. So
 * vehicles[0] stands for the squad's type in the speed, injured-capacity and buff methods, and
 * these need at least one vehicle. getMaxSpeed also reads the blizzard state and deployment mode
 * from the running game.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Call911.GameLogic;
using Call911.Managers;
using System.Xml.Serialization;

namespace Call911.GameLogic
{
    /**
     * class describing a single police squad
     */
    [Serializable]
    public class PoliceSquad : Squad
    {
        #region Fields

        /// <summary>
        /// The UI panel is kept out of both binary and XML serialization.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public SquadPanel squadLabel;

        /// <summary>
        /// Radio voice key; it is set in the level-data constructor and overwritten when a driver
        /// is assigned.
        /// </summary>
        internal string voiceId;
        #endregion

        [XmlIgnore]
        internal bool reinforcements = false;

        public PoliceSquad()
        {
        }

        /// <summary>
        /// Bumps the number each time the scan meets it in numeric order; for example, squads 1, 2,
        /// 3 give 4, and squads 3, 1 give 2.
        /// </summary>
        public PoliceSquad(LevelData ld)
        {
            int squadNo = 1;
            foreach (PoliceSquad sq in ld.squads.OrderBy(squad => squad.squadNo))
            {
                if (sq.squadNo == squadNo)
                {
                    squadNo++;
                }
            }
            this.squadNo = squadNo;

            // Random.Range with int bounds excludes the upper bound, so this yields voice1 or
            // voice2.
            this.voiceId = "voice" + UnityEngine.Random.Range(1, 3);
        }

        public bool assignVehicle(PoliceVehicleInstance vehicle)
        {
            // Accepted when the squad has no vehicle yet, or when the new one shares the first
            // vehicle's type and the count is below maxInTeam; with maxInTeam 2, a second car of
            // that type joins but a third is refused.
            if (this.vehicles.Count > 0 && this.vehicles.Count < this.vehicles[0].ofType.maxInTeam && this.vehicles[0].ofType == vehicle.ofType
                || this.vehicles.Count == 0)
            {
                this.vehicles.Add(vehicle);
                vehicle.assignedTo = this;
                return true;
            }
            return false;
        }

        public bool assignPoliceman(TeamMember policeman, bool isDriver)
        {
            // The back-reference is set before the member is added, and the call returns true in
            // every case.
            policeman.assignedTo = this;
            this.members.Add(policeman);

            if (isDriver)
            {
                // A driver with sex "W" gives voice3; any other driver gets voice1 or voice2 at
                // random.
                this.voiceId = (policeman.appearance.sex == "W") ? "voice3" : "voice" + UnityEngine.Random.Range(1, 3);
            }
            return true;
        }

        public void unassignVehicle(PoliceVehicleInstance vehicle)
        {
            this.vehicles.Remove(vehicle);
        }

        public void unassignPoliceman(TeamMember policeman)
        {
            this.members.Remove(policeman);
        }

        internal string getVoiceId()
        {
            return this.voiceId;
        }

        public float getMaxSpeed()
        {
            // Uses the highest drivingSkill among members, or 0 with no members, to scale the
            // first vehicle's maxSpeed by 0.25 plus that skill; maxSpeed 100 with best skill 0.5
            // gives 75.
            float bestDriver = 0f;
            foreach (TeamMember member in this.members)
            {
                if (bestDriver < member.drivingSkill)
                {
                    bestDriver = member.drivingSkill;
                }
            }

            // Only during a blizzard in deployment mode is the vehicle type's speedModif applied
            // on top.
            if (ScenarioEvent.isBlizzard() && GameManager.instance.deploymentMode)
            {
                return this.vehicles[0].ofType.maxSpeed * (0.25f + bestDriver) * this.vehicles[0].ofType.speedModif;
            }
            else
            {
                return this.vehicles[0].ofType.maxSpeed * (0.25f + bestDriver);
            }
        }

        public int getMaxPolicemen()
        {
            int max = 0;
            foreach (PoliceVehicleInstance vehicle in this.vehicles)
            {
                max += vehicle.ofType.teammembersSeats;
            }
            return max;

        }

        public int getMaxCriminals()
        {
            int max = 0;
            foreach (PoliceVehicleInstance vehicle in this.vehicles)
            {
                max += vehicle.ofType.criminalsSeats;
            }
            return max;
        }

        public int getMaxInjuried()
        {
            // Unlike the seat counts, which sum over every vehicle, injured capacity comes from
            // the first vehicle alone.
            return this.vehicles[0].ofType.placesInjuried;
        }

        public bool canWork()
        {
            // True as soon as one member can work; a squad without members gives false.
            foreach (TeamMember member in this.members)
            {
                if (member.canWork())
                {
                    return true;
                }
            }
            return false;
        }
        public bool isFighting()
        {
            foreach (TeamMember member in this.members)
            {
                // One fighting member is enough to mark the whole squad as fighting.
                if (member.getBehavior().state == MemberBehavior.MemberState.FIGHTING)
                {
                    return true;
                }
            }
            return false;
        }

        public float getVehBuff(bool patrolling)
        {
            float mltp = 1f;
            // Search-capable types raise the multiplier from 1 to 5.5 in the air or 1.5 otherwise;
            // off patrol it is scaled by 0.7, giving 3.85 or 1.05. Any other type stays at 1.
            // SearchCollider uses this to speed up sector searches.
            if (this.vehicles[0].ofType.getBuff().Contains("SEARCH"))
            {

                if (this.vehicles[0].ofType.terrain == "air")
                {
                    mltp += 4.5f;
                }
                else
                {
                    mltp += 0.5f;
                }

                if (!patrolling)
                {
                    mltp *= 0.7f;
                }
            }
            return mltp;
        }
    }
}
