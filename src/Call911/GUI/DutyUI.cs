using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Call911.GameLogic;
using Call911.General;
using Call911.Managers;
using Call911.Report;

namespace Call911.GUI
{
    /// <summary>
    /// The duty's top bar: the clock with its speed buttons.
    /// </summary>
    public class TopPanel : MonoBehaviour
    {
        public Clock clock;
        /// <summary>
        /// Seconds of game time in a duty.
        /// </summary>
        public float dutyTime = 600f;

        /// <summary>
        /// Readies the clock for a new duty.
        /// </summary>
        public void clear()
        {
            GameManager.instance.timeLeft = dutyTime;
        }
    }

    /// <summary>
    /// Shows the time left of the duty, and a button per game speed: the current speed's button is
    /// the one that can't be pressed.
    /// </summary>
    public class Clock : MonoBehaviour
    {
        public static readonly float[] speeds = { 0f, 0.2f, 1f, 2f, 4f };

        public Text timeText;
        public Button[] speedButtons;

        void Start()
        {
            for (int i = 0; i < speeds.Length; i++)
            {
                float speed = speeds[i];
                speedButtons[i].onClick.AddListener(() => changeTimeRequest(speed));
            }
        }

        void Update()
        {
            int secondsLeft = (int)GameManager.instance.timeLeft;
            timeText.text = string.Format("{0}:{1:00}", secondsLeft / 60, secondsLeft % 60);
        }

        public void changeTimeRequest(float speed)
        {
            GameManager.instance.changeTimeRequest(speed);
        }

        /// <summary>
        /// Locked buttons can't be pressed at all.
        /// </summary>
        public void setSpeedHighlight(float speed, bool lockButtons)
        {
            for (int i = 0; i < speeds.Length; i++)
            {
                speedButtons[i].interactable = !lockButtons && speeds[i] != speed;
            }
        }
    }

    /// <summary>
    /// The duty's reputation and the cash.
    /// </summary>
    public class InfoPanel : MonoBehaviour
    {
        public Text reputationText;
        public Text cashText;

        public void UpdateInfoPanel()
        {
            LevelData level = GameManager.instance.levelData;
            reputationText.text = level.statistics.reputation.ToString("0.#");
            cashText.text = level.cash.ToString();
        }
    }

    /// <summary>
    /// The settlement at the end of a duty, with what happened to the team members. Once closed,
    /// the city's end conditions are checked.
    /// </summary>
    public class DutySummary : MonoBehaviour
    {
        public bool canCheckConditions;
        public Transform teamMembersParent;
        public Text summaryText;

        public void showSummary()
        {
            LevelData level = GameManager.instance.levelData;
            LevelStatistics duty = level.statistics;
            summaryText.text = string.Join("\n", new[]
            {
                Line("summary.reports_done", duty.reportsDoneTotal),
                Line("summary.reports_unresolved", duty.unresolvedReports),
                Line("summary.reputation", duty.reputation.ToString("0.#")),
                Line("summary.efficiency", duty.getEfficiency(duty.maxReputationToGet) + "%"),
                Line("summary.awards", duty.financialAwards),
                Line("summary.base_income", level.baseIncome),
                Line("summary.salaries", -level.getSalaries()),
                Line("summary.maintenance", -level.getVehiclesMaintenance()),
                Line("summary.cash", level.cash)
            });
            Debug.Log(summaryText.text);
            foreach (Transform row in teamMembersParent)
            {
                Destroy(row.gameObject);
            }
            foreach (TeamMemberEvent memberEvent in duty.teamMemberEvents)
            {
                GameManager.instance.fillMemberEvents(memberEvent.member, "summary.member." + memberEvent.type);
            }
            gameObject.SetActive(true);
        }

        public void hideSummary()
        {
            gameObject.SetActive(false);
            if (canCheckConditions)
            {
                canCheckConditions = false;
                if (!GameManager.instance.checkIfFailure() && LevelData.isCareer)
                {
                    GameManager.instance.checkIfSuccess(GameManager.instance.showUnlockedCity);
                }
            }
        }

        private static string Line(string key, object value)
        {
            return LocalizationEditor.LEManager.Get(key) + " " + value;
        }
    }

    /// <summary>
    /// The units tab of the duty, from which reinforcements are also called.
    /// </summary>
    public class UnitsTab : Singleton<UnitsTab>
    {
        public TabController tabController;
        public int reinforcementPrice = 1000;
        public string reinforcementVehicle = "v_police";

        private bool placing;

        /// <summary>
        /// The reinforcement button: the next right click on the map places a reinforcement.
        /// </summary>
        public void callReinforcement()
        {
            placing = true;
        }

        /// <summary>
        /// True while the player is placing a reinforcement.
        /// </summary>
        public bool checkReinforceHandler()
        {
            return placing;
        }

        public bool canSendReinforcement(PoliceSquad squad)
        {
            return GameManager.instance.levelData.cash >= reinforcementPrice;
        }

        /// <summary>
        /// A police car with two new officers, paid for, comes in at the road's end nearest to
        /// where the camera looks; with select, it becomes the selected unit.
        /// </summary>
        public IEnumerator startSpawnReinforcement(Action onSpawned, bool select)
        {
            placing = false;
            GameManager game = GameManager.instance;
            game.levelData.addCash(-reinforcementPrice);
            PoliceSquad squad = new PoliceSquad(game.levelData);
            squad.assignVehicle(new PoliceVehicleInstance { ofTypeId = reinforcementVehicle });
            squad.assignPoliceman(new Policeman(), true);
            squad.assignPoliceman(new Policeman(), false);
            Police.PoliceBase unit = game.CreatePoliceBase(squad, true, true);
            Vector3 camera = CameraWork.instance.transform.position;
            Map.NearestPoint spawn = new Map.NearestPoint(game.VectToLatLon(camera.x, camera.y), "spawnpoint");
            unit.transform.position = game.latLonToVect(spawn.lat, spawn.lon);
            (unit.Follower as Follower.GroundFollower).setAttached();
            yield return null;
            if (select)
            {
                game.gameEvents.RaiseOnPoliceSelect(unit);
            }
            onSpawned();
        }

        public void clearReinforcements()
        {
            placing = false;
        }
    }

    /// <summary>
    /// Something dragged on the management screen: what happens depends on where the drag ends.
    /// </summary>
    public abstract class Dragable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
        }

        public abstract void OnEndDrag(PointerEventData eventData);
    }

    /// <summary>
    /// A team member's tag, dragged between squads on the management screen; a child Text shows
    /// the name.
    /// </summary>
    public class DragableTagPoliceman : Dragable
    {
        public TeamMember member;

        public override void OnEndDrag(PointerEventData eventData)
        {
            ManagmentManager.instance.dropMember(this, eventData.pointerEnter);
        }
    }

    /// <summary>
    /// An offer of the management screen's shop, dragged to where it goes; a child Text shows it
    /// and its price.
    /// </summary>
    public class ShopItem : Dragable
    {
        public GameLogicObject item;

        public override void OnEndDrag(PointerEventData eventData)
        {
            ManagmentManager.instance.buy(item, eventData.pointerEnter);
        }
    }

    /// <summary>
    /// A window of the management screen.
    /// </summary>
    public class BaseWindow : MonoBehaviour
    {
    }

    /// <summary>
    /// The colours that tell the services' units apart.
    /// </summary>
    public class UnitsColors
    {
        public Color police = new Color(0.2f, 0.4f, 1f);
        public Color medical = new Color(1f, 1f, 1f);
        public Color fire = new Color(1f, 0.2f, 0.2f);
    }

    public static class VisualUtils
    {
        /// <summary>
        /// How map objects are drawn: in full, or as simple markers.
        /// </summary>
        public enum VISUAL_TYPES
        {
            NORMAL,
            SIMPLE
        }
    }
}
