using UnityEngine;
using Call911.General;
using Call911.Police;

namespace Call911.Managers
{
    /// <summary>
    /// The tutorials: the main one, step by step as the player acts, and the search one.
    /// </summary>
    public class TutorialManager : Singleton<TutorialManager>
    {
        public enum TUTORIALACTION
        {
            STARTDUTY,
            SELECT,
            NEWREPORT,
            NEWREPORTCLICK,
            ANSWERCALL,
            CALLFAILED,
            CONVRESOLVED,
            REPORTRESOLVED,
            ENDDUTY,
            SELECT_UNIT_TO_SEARCH,
            SEND_UNIT_TO_SEARCH,
            NOTFOUND,
            FOUND
        }

        public enum TUTORIAL_PHASE
        {
            OFF,
            SEND_UNIT_TO_SEARCH,
            STAY,
            CLEAR,
            NOTFOUND,
            FOUND
        }

        public TUTORIAL_PHASE state = TUTORIAL_PHASE.OFF;
        public bool tutorialBegan;
        public bool searchTutorialEnabled;
        public PoliceBase unitToSearch;
        /// <summary>
        /// Seconds the tutorial's unit stays in its first sector.
        /// </summary>
        public float stayTime = 3f;

        private float staying;

        public void startTutorial()
        {
            // pending #13
        }

        public void turnOffTutorial()
        {
            // pending #13
            state = TUTORIAL_PHASE.OFF;
        }

        /// <summary>
        /// Moves the tutorial on when the player did what its step asks.
        /// </summary>
        public void notifyAction(TUTORIALACTION action)
        {
            if (action == TUTORIALACTION.SEND_UNIT_TO_SEARCH && state == TUTORIAL_PHASE.SEND_UNIT_TO_SEARCH)
            {
                state = TUTORIAL_PHASE.STAY;
                staying = 0f;
            }
            else if (action == TUTORIALACTION.NOTFOUND && state == TUTORIAL_PHASE.CLEAR)
            {
                state = TUTORIAL_PHASE.NOTFOUND;
            }
            else if (action == TUTORIALACTION.FOUND && state == TUTORIAL_PHASE.NOTFOUND)
            {
                state = TUTORIAL_PHASE.OFF;
                searchTutorialEnabled = false;
                Preferences.searchTutorialCompleted = true;
                PlayerPrefs.SetInt("searchTutorialCompleted", 1);
            }
            // pending #13
        }

        /// <summary>
        /// True while a step is shown and the duty waits for it.
        /// </summary>
        public bool isRolling()
        {
            // pending #13
            return false;
        }

        public bool canStartDuty()
        {
            // pending #13
            return true;
        }

        /// <summary>
        /// The search tutorial comes once, while no tutorial runs.
        /// </summary>
        public bool canStartSearchTutorial()
        {
            return !Preferences.searchTutorialCompleted && state == TUTORIAL_PHASE.OFF;
        }

        /// <summary>
        /// A missing person to search for: the player sends a unit, stays in the sector, clears
        /// it, and finds the person in the next sector searched.
        /// </summary>
        public void startSearchTutorial()
        {
            searchTutorialEnabled = true;
            unitToSearch = null;
            state = TUTORIAL_PHASE.SEND_UNIT_TO_SEARCH;
            GameManager.instance.addReportByID("rep_missing");
        }

        /// <summary>
        /// No sector is searched until the tutorial's unit is chosen, nor once the person is found.
        /// </summary>
        public bool blockSearch()
        {
            return (state == TUTORIAL_PHASE.SEND_UNIT_TO_SEARCH && unitToSearch == null) || state == TUTORIAL_PHASE.FOUND;
        }

        void Update()
        {
            if (state == TUTORIAL_PHASE.STAY && (staying += Time.deltaTime) >= stayTime)
            {
                state = TUTORIAL_PHASE.CLEAR;
            }
        }
    }
}
