using UnityEngine;
using UnityEngine.UI;
using LocalizationEditor;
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

        /// <summary>
        /// The main tutorial goes from STARTDUTY to ENDDUTY, each phase waiting for the action of its
        /// name; the search tutorial goes from SEND_UNIT_TO_SEARCH to FOUND.
        /// </summary>
        public enum TUTORIAL_PHASE
        {
            OFF,
            STARTDUTY,
            SELECT,
            NEWREPORT,
            NEWREPORTCLICK,
            REPORTRESOLVED,
            ANSWERCALL,
            CONVRESOLVED,
            ENDDUTY,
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
        /// <summary>
        /// What the main tutorial's step asks (tutorial.PHASE in the string table).
        /// </summary>
        public Text stepText;

        private float staying;

        /// <summary>
        /// The main tutorial, for a new player: deploy and start the duty, select a unit, open the
        /// next report and resolve it, answer a call and resolve its report, and end the duty.
        /// </summary>
        public void startTutorial()
        {
            tutorialBegan = true;
            gameObject.SetActive(true);
            setPhase(TUTORIAL_PHASE.STARTDUTY);
        }

        /// <summary>
        /// Skipped or done, the main tutorial is not shown again; skipped, nor is the search tutorial.
        /// </summary>
        public void turnOffTutorial()
        {
            if (searchTutorialEnabled)
            {
                Preferences.searchTutorialCompleted = true;
                PlayerPrefs.SetInt("searchTutorialCompleted", 1);
            }
            setPhase(TUTORIAL_PHASE.OFF);
            searchTutorialEnabled = false;
            Preferences.showTutorial = false;
            PlayerPrefs.SetInt("showTutorial", 0);
        }

        private void setPhase(TUTORIAL_PHASE phase)
        {
            state = phase;
            stepText.text = phase == TUTORIAL_PHASE.OFF ? string.Empty : LEManager.Get("tutorial." + phase);
        }

        /// <summary>
        /// Moves the tutorial on when the player did what its step asks.
        /// </summary>
        public void notifyAction(TUTORIALACTION action)
        {
            if (state >= TUTORIAL_PHASE.STARTDUTY && state <= TUTORIAL_PHASE.ENDDUTY && action.ToString() == state.ToString())
            {
                if (state == TUTORIAL_PHASE.ENDDUTY)
                {
                    turnOffTutorial();
                    return;
                }
                setPhase(state + 1);
            }
            else if (action == TUTORIALACTION.REPORTRESOLVED && state == TUTORIAL_PHASE.NEWREPORTCLICK)
            {
                // The report was over before the player opened it.
                setPhase(TUTORIAL_PHASE.ANSWERCALL);
            }
            else if (action == TUTORIALACTION.SEND_UNIT_TO_SEARCH && state == TUTORIAL_PHASE.SEND_UNIT_TO_SEARCH)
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
        }

        /// <summary>
        /// True while a step of the main tutorial is shown and the duty waits for it: no other
        /// report or call comes, and the duty does not end. Waiting for the next report, the duty
        /// goes on.
        /// </summary>
        public bool isRolling()
        {
            return state > TUTORIAL_PHASE.STARTDUTY && state < TUTORIAL_PHASE.ENDDUTY && state != TUTORIAL_PHASE.NEWREPORT;
        }

        /// <summary>
        /// In the main tutorial, the duty starts only from its first step.
        /// </summary>
        public bool canStartDuty()
        {
            return !tutorialBegan || state == TUTORIAL_PHASE.STARTDUTY;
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
            gameObject.SetActive(true);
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

        /// <summary>
        /// While the main tutorial waits for a call to be answered, its call rings, again once
        /// missed.
        /// </summary>
        void Update()
        {
            if (state == TUTORIAL_PHASE.ANSWERCALL && GameManager.instance.newCallButton.ringing == null)
            {
                GameManager.instance.newCallButton.newCall(GameManager.instance.levelData.scenarioConversations.getConversation());
            }
            if (state == TUTORIAL_PHASE.STAY && (staying += Time.deltaTime) >= stayTime)
            {
                state = TUTORIAL_PHASE.CLEAR;
            }
        }
    }
}
