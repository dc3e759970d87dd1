using System;
using System.Collections;
using UnityEngine;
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

        public void clear()
        {
            // pending #7
        }
    }

    /// <summary>
    /// Shows the time left of the duty and the game speed, and asks for speed changes.
    /// </summary>
    public class Clock : MonoBehaviour
    {
        public void changeTimeRequest(float speed)
        {
            GameManager.instance.changeTimeRequest(speed);
        }

        public void setSpeedHighlight(float speed, bool lockButtons)
        {
            // pending #7
        }
    }

    /// <summary>
    /// The duty's reputation and cash.
    /// </summary>
    public class InfoPanel : MonoBehaviour
    {
        public void UpdateInfoPanel()
        {
            // pending #7
        }
    }

    /// <summary>
    /// The settlement at the end of a duty.
    /// </summary>
    public class DutySummary : MonoBehaviour
    {
        public bool canCheckConditions;
        public Transform teamMembersParent;

        public void showSummary()
        {
            // pending #7
            gameObject.SetActive(true);
        }

        public void hideSummary()
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The units tab of the duty, from which reinforcements are also called.
    /// </summary>
    public class UnitsTab : Singleton<UnitsTab>
    {
        public TabController tabController;

        /// <summary>
        /// True while the player is placing a reinforcement.
        /// </summary>
        public bool checkReinforceHandler()
        {
            // pending #8
            return false;
        }

        public bool canSendReinforcement(PoliceSquad squad)
        {
            // pending #8
            return false;
        }

        public IEnumerator startSpawnReinforcement(Action onSpawned, bool atSpawnPoint)
        {
            // pending #8
            yield break;
        }

        public void clearReinforcements()
        {
            // pending #8
        }
    }

    /// <summary>
    /// A team member's tag, dragged between squads on the management screen.
    /// </summary>
    public class DragableTagPoliceman : MonoBehaviour
    {
        public TeamMember member;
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
