/*
 * Defines three TeamMember kinds that differ in type string, hat and behaviour parameters. Each
 * constructor runs after the base one, creates a new Fighter, rolls skills in the 0.5 to 1 range
 * and picks rank 0 to 3. Experience is set to rank times 1000, matching the rank rule in
 * addExperience. The behaviour is configured for the kind and then linked back to the member.
 */
using System;
using UnityEngine;

namespace Call911.GameLogic
{
    [Serializable]
    public class Policeman : TeamMember
    {
        public Policeman()
        {
            type = "police";
            fighter = new Fighter(this);
            // Random.value spans 0 to 1, so the result lies between 0.5 and 1.
            fighter.marksmanship = 0.5f + UnityEngine.Random.value * 0.5f;
            drivingSkill = 0.5f + UnityEngine.Random.value * 0.5f;
            // The integer Range excludes its upper bound, giving ranks 0 to 3.
            appearance.rank = UnityEngine.Random.Range(0, 4);
            experience = appearance.rank * 1000;
            appearance.randomTeammemberFace();
            appearance.hatNo = 1;
            getBehavior().setParametersPol();
            getBehavior().member = this;
        }
    }

    [Serializable]
    public class Medic : TeamMember
    {
        public Medic()
        {
            type = "medical";
            fighter = new Fighter(this);
            // Medics and firemen start with no marksmanship, so the tooltip omits that line unless
            // night vision adds to it.
            fighter.marksmanship = 0;
            drivingSkill = 0.5f + UnityEngine.Random.value * 0.5f;
            firstaid = 0.5f + UnityEngine.Random.value * 0.5f;
            appearance.rank = UnityEngine.Random.Range(0, 4);
            experience = appearance.rank * 1000;
            appearance.randomTeammemberFace();
            appearance.hatNo = 2;
            getBehavior().setParametersMed();
            getBehavior().member = this;
        }
    }

    [Serializable]
    public class Fireman : TeamMember
    {
        public Fireman()
        {
            type = "fire";
            fighter = new Fighter(this);
            fighter.marksmanship = 0;
            drivingSkill = 0.5f + UnityEngine.Random.value * 0.5f;
            skill = 0.5f + UnityEngine.Random.value * 0.5f;
            appearance.rank = UnityEngine.Random.Range(0, 4);
            experience = appearance.rank * 1000;
            appearance.randomTeammemberFace();
            appearance.hatNo = 3;
            getBehavior().setParametersFire();
            getBehavior().member = this;
        }
    }
}
