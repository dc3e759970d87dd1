using UnityEngine;
using UnityEngine.UI;
using Call911.Assets;
using Call911.GameLogic;
using Call911.General;
using Call911.GUI;

namespace Call911.Managers
{
    /// <summary>
    /// The management screen between duties: squads, staff, equipment, buildings and cash. The
    /// staff waiting for a squad show as tags in unassignedContainer.
    /// </summary>
    public class ManagmentManager : Singleton<ManagmentManager>
    {
        /// <summary>
        /// The building being bought.
        /// </summary>
        public InfrastructureInst getInfra;
        public Text cashText;
        public Transform unassignedContainer;

        public void fillScreen(LevelData levelData)
        {
            clearScreen();
            foreach (TeamMember member in levelData.unassignedPoliceman)
            {
                createTeamMemberTag(member).transform.SetParent(unassignedContainer, false);
            }
        }

        public void clearScreen()
        {
            foreach (Transform tag in unassignedContainer)
            {
                Destroy(tag.gameObject);
            }
        }

        public void setCashButton(int cash)
        {
            cashText.text = cash.ToString();
        }

        /// <summary>
        /// A new tag of the member, with the member's name.
        /// </summary>
        public DragableTagPoliceman createTeamMemberTag(TeamMember member)
        {
            DragableTagPoliceman tag = PrefabsDatabase.instance.Spawn("DragableTagPoliceman").GetComponent<DragableTagPoliceman>();
            tag.member = member;
            tag.GetComponentInChildren<Text>(true).text = member.appearance.name;
            return tag;
        }

        /// <summary>
        /// The member waits in the staff pool for a squad.
        /// </summary>
        public void addUnassignedMember(TeamMember member)
        {
            GameManager.instance.levelData.unassignedPoliceman.Add(member);
            createTeamMemberTag(member).transform.SetParent(unassignedContainer, false);
        }

        /// <summary>
        /// A member out of a squad goes back to the staff pool, without equipment.
        /// </summary>
        public void returnMemberToResources(TeamMember member)
        {
            removeEquipmentsFromMember(member);
            if (!GameManager.instance.levelData.unassignedPoliceman.Contains(member))
            {
                addUnassignedMember(member);
            }
        }

        public void removeEquipmentsFromMember(TeamMember member)
        {
            foreach (EquipmentInstance equipment in new[] { member.equipment1, member.equipment2 })
            {
                if (equipment != null)
                {
                    member.unassingEquipmentFromPoliceman(equipment);
                }
            }
        }
    }
}
