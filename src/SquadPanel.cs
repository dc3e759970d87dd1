using UnityEngine;
using UnityEngine.UI;
using Call911.GameLogic;
using Call911.Managers;

/// <summary>
/// A squad's panel on the management screen: its vehicle, and its members' tags, on which other
/// members and vehicles are dropped.
/// </summary>
public class SquadPanel : MonoBehaviour
{
    public PoliceSquad squad;
    public Text vehicleText;
    public Transform membersContainer;

    public void show(PoliceSquad squad)
    {
        this.squad = squad;
        vehicleText.text = squad.squadNo + " " + (squad.vehicles.Count > 0 ? squad.vehicles[0].getName() : string.Empty);
        foreach (TeamMember member in squad.members)
        {
            ManagmentManager.instance.createTeamMemberTag(member).transform.SetParent(membersContainer, false);
        }
    }
}
