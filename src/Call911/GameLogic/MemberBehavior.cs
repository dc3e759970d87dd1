using System.Collections.Generic;
using System.Linq;

namespace Call911.GameLogic
{
    /// <summary>
    /// What a team member does on site: works on an element, fights, or waits, with an efficiency
    /// per work code that depends on the member's service.
    /// </summary>
    public class MemberBehavior
    {
        public enum MemberState
        {
            IDLE,
            WORKING,
            FIGHTING
        }

        public TeamMember member;
        public EventScene scene;
        public MemberState state = MemberState.IDLE;
        public EventElement workTarget;
        public Fightable shootTarget;

        private readonly Dictionary<string, float> efficiency = new Dictionary<string, float>();
        private float reload;

        public void setParametersPol()
        {
            efficiency["CRIMINAL"] = 1f;
            efficiency["INJURED"] = 0.25f;
            efficiency["SEARCH"] = 1f;
        }

        public void setParametersMed()
        {
            efficiency["INJURED"] = 1f;
            efficiency["INJURED.HEAVY"] = 1f;
        }

        public void setParametersFire()
        {
            efficiency["FIRE"] = 1f;
            efficiency["TECH"] = 1f;
            efficiency["INJURED"] = 0.25f;
            efficiency["SEARCH"] = 0.5f;
        }

        /// <summary>
        /// The member's own efficiency for the work code, with the buffs of skills and equipment.
        /// </summary>
        public float getEfficiencyFor(string code)
        {
            float own;
            efficiency.TryGetValue(code, out own);
            return own > 0 ? own + member.getBuffFor(code) : 0f;
        }

        public void tryToResolve(EventElement element)
        {
            workTarget = element;
            state = MemberState.WORKING;
        }

        public void attackedBy(Fightable attacker)
        {
            shootTarget = attacker;
            state = MemberState.FIGHTING;
        }

        /// <summary>
        /// Stops working and fighting; the scene is kept for what follows.
        /// </summary>
        public void leaveReport()
        {
            workTarget = null;
            shootTarget = null;
            state = MemberState.IDLE;
        }

        public void tellOnRadio(string message, int importance, bool isInEvent)
        {
            member.assignedTo.uiElement.tellOnRadio(message, importance, isInEvent);
        }

        /// <summary>
        /// A member who can work shoots back at his attacker once a second while it fights on, or
        /// works on the element he is best at, gaining experience.
        /// </summary>
        public void iterate(float deltaTime)
        {
            if (!member.canWork() || scene == null)
            {
                return;
            }
            if (state == MemberState.FIGHTING)
            {
                Criminal attacker = shootTarget as Criminal;
                if (attacker != null && attacker.armed && scene.elements.ContainsValue(attacker))
                {
                    if ((reload -= deltaTime) <= 0f)
                    {
                        reload = 1f;
                        if (member.getWeapon() != null)
                        {
                            member.shootAt(attacker);
                        }
                    }
                    return;
                }
                leaveReport();
            }
            if (workTarget == null || !scene.elements.ContainsValue(workTarget))
            {
                workTarget = scene.elements.Values.Where(element => getEfficiencyFor(element.getCode()) > 0f).OrderByDescending(element => getEfficiencyFor(element.getCode())).FirstOrDefault();
                if (workTarget == null)
                {
                    return;
                }
                tryToResolve(workTarget);
            }
            float amount = getEfficiencyFor(workTarget.getCode()) * deltaTime;
            workTarget.workOn(member, amount);
            member.addExperience(amount * 10f);
        }
    }
}
