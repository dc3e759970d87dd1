using System.Collections.Generic;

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
            // pending #10
        }

        public void attackedBy(Fightable attacker)
        {
            // pending #10
        }

        public void leaveReport()
        {
            // pending #10
        }

        public void tellOnRadio(string message, int importance, bool isInEvent)
        {
            // pending #10
        }
    }
}
