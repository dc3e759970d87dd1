using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Call911.Assets;
using Call911.GameLogic;
using Call911.General;
using Call911.GUI;
using LocalizationEditor;

namespace Call911.Managers
{
    /// <summary>
    /// The management screen between duties: squads, staff, equipment, buildings and cash. The
    /// staff waiting for a squad show as tags in unassignedContainer, each squad as its panel in
    /// squadsContainer, and what the level offers in shopContainer.
    /// </summary>
    public class ManagmentManager : Singleton<ManagmentManager>
    {
        /// <summary>
        /// The building being bought.
        /// </summary>
        public InfrastructureInst getInfra;
        public Text cashText;
        public Transform unassignedContainer;
        public Transform squadsContainer;
        public Transform shopContainer;

        /// <summary>
        /// The offers: the recruits, the vehicles and equipment the level sells, at their types'
        /// prices, and another of each of the level's buildings.
        /// </summary>
        public void fillScreen(LevelData levelData)
        {
            clearScreen();
            foreach (TeamMember member in levelData.unassignedPoliceman)
            {
                createTeamMemberTag(member).transform.SetParent(unassignedContainer, false);
            }
            foreach (PoliceSquad squad in levelData.squads)
            {
                squad.squadLabel = PrefabsDatabase.instance.Spawn("SquadPanel").GetComponent<SquadPanel>();
                squad.squadLabel.transform.SetParent(squadsContainer, false);
                squad.squadLabel.show(squad);
            }
            levelData.recruitablePoliceman.ForEach(offer);
            foreach (string id in levelData.buyableVehicle)
            {
                PoliceVehicleInstance vehicle = new PoliceVehicleInstance { ofTypeId = id };
                vehicle.price = vehicle.ofType.price;
                offer(vehicle);
            }
            foreach (string id in levelData.buyableEquipent)
            {
                EquipmentInstance equipment = new EquipmentInstance { ofTypeId = id };
                equipment.price = equipment.ofType.price;
                offer(equipment);
            }
            foreach (string id in levelData.infrastructure.Select(building => building.ofTypeId).Distinct().ToList())
            {
                InfrastructureInst building = new InfrastructureInst { ofTypeId = id };
                building.price = building.ofType.price;
                offer(building);
            }
        }

        public void clearScreen()
        {
            foreach (Transform shown in unassignedContainer.Cast<Transform>().Concat(squadsContainer.Cast<Transform>()).Concat(shopContainer.Cast<Transform>()).ToList())
            {
                Destroy(shown.gameObject);
            }
        }

        private void offer(GameLogicObject item)
        {
            ShopItem shopItem = PrefabsDatabase.instance.Spawn("ShopItem").GetComponent<ShopItem>();
            shopItem.item = item;
            shopItem.GetComponentInChildren<Text>(true).text = item.getName() + " " + item.price;
            shopItem.transform.SetParent(shopContainer, false);
        }

        /// <summary>
        /// The offer dropped on target is bought from the level's cash, unless the cash is short:
        /// a recruit joins the staff pool, equipment goes onto the member whose tag it was dropped
        /// on, a vehicle into the squad whose panel it was dropped on, and a building to the map
        /// point it was dropped at, pending in the Assignment window.
        /// </summary>
        public void buy(GameLogicObject item, GameObject target)
        {
            LevelData level = GameManager.instance.levelData;
            DragableTagPoliceman tag = target ? target.GetComponentInParent<DragableTagPoliceman>() : null;
            SquadPanel squadPanel = target ? target.GetComponentInParent<SquadPanel>() : null;
            if (level.cash < item.price)
            {
                PopUpManager.instance.displayPopUp(LEManager.Get("popup.message.no_cash"));
                return;
            }
            if (item is TeamMember)
            {
                item.buyThisType();
            }
            else if (item is EquipmentInstance && tag && (tag.member.equipment1 == null || tag.member.equipment2 == null))
            {
                if (tag.member.equipment1 == null)
                    tag.member.equipment1 = (EquipmentInstance)item;
                else
                    tag.member.equipment2 = (EquipmentInstance)item;
                tag.member.assignEquipmentToMember((EquipmentInstance)item);
            }
            else if (item is PoliceVehicleInstance && squadPanel)
            {
                squadPanel.squad.vehicles.ToList().ForEach(squadPanel.squad.unassignVehicle);
                squadPanel.squad.assignVehicle((PoliceVehicleInstance)item);
            }
            else if (item is InfrastructureInst && !target)
            {
                getInfra = (InfrastructureInst)item;
                Vector2 place = GameManager.instance.VectToLatLon(Input.mousePosition.x, Input.mousePosition.y);
                getInfra.lon = place.x;
                getInfra.lat = place.y;
                level.infrastructure.Add(getInfra);
                GameManager.instance.createInfrastructureBase(getInfra).setSprite();
                GetComponentInChildren<AssignmentManager>(true).gameObject.SetActive(true);
            }
            else
            {
                return;
            }
            level.addCash(-item.price);
            fillScreen(level);
            setCashButton(level.cash);
        }

        /// <summary>
        /// The member's tag dropped on a squad's panel: the member joins the squad, its first
        /// member as the driver, while seats are left. Dropped on the staff pool, the member
        /// leaves the squad.
        /// </summary>
        public void dropMember(DragableTagPoliceman tag, GameObject target)
        {
            LevelData level = GameManager.instance.levelData;
            SquadPanel squadPanel = target ? target.GetComponentInParent<SquadPanel>() : null;
            if (squadPanel && tag.member.assignedTo != squadPanel.squad && squadPanel.squad.members.Count < squadPanel.squad.getMaxPolicemen())
            {
                if (tag.member.assignedTo != null)
                {
                    tag.member.unassignThis();
                }
                level.unassignedPoliceman.Remove(tag.member);
                squadPanel.squad.assignPoliceman(tag.member, squadPanel.squad.members.Count == 0);
            }
            else if (target && target.transform.IsChildOf(unassignedContainer) && tag.member.assignedTo != null)
            {
                tag.member.unassignThis();
                returnMemberToResources(tag.member);
            }
            fillScreen(level);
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
