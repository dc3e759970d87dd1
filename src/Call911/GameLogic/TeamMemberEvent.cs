/*
 * Pairs a team member with what happened to them (a new level, death, injury or heavy injury) as a
 * plain record filled once by the constructor.
 */
using Call911.GameLogic;
 
namespace  Call911.GameLogic
{
    public class TeamMemberEvent
    {
        #region Enums
        public enum TeamMemberEventType
        {
            NEW_LEVEL,
            DEAD,
            INJURED,
            HEAVILY_INJURED,
        }
        #endregion

        #region Fields
       
        public TeamMember member;
            
        public TeamMemberEventType type;
        #endregion

        public TeamMemberEvent(TeamMember member, TeamMemberEventType type)
        {
            this.member = member;
            this.type = type;
        }
    }
}
