using Call911.GameLogic;
using Call911.General;
using Call911.GUI;

namespace Call911.Managers
{
    /// <summary>
    /// The management screen between duties: squads, staff, equipment, buildings and cash.
    /// </summary>
    public class ManagmentManager : Singleton<ManagmentManager>
    {
        /// <summary>
        /// The building being bought.
        /// </summary>
        public InfrastructureInst getInfra;

        public void fillScreen(LevelData levelData)
        {
            // pending #13
        }

        public void clearScreen()
        {
            // pending #13
        }

        public void setCashButton(int cash)
        {
            // pending #13
        }

        public DragableTagPoliceman createTeamMemberTag(TeamMember member)
        {
            // pending #13
            return null;
        }

        public void addUnassignedMember(TeamMember member)
        {
            // pending #13
        }

        public void returnMemberToResources(TeamMember member)
        {
            // pending #13
        }

        public void removeEquipmentsFromMember(TeamMember member)
        {
            // pending #13
        }
    }
}
