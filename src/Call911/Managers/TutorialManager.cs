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

        public bool canStartSearchTutorial()
        {
            // pending #11
            return false;
        }

        public void startSearchTutorial()
        {
            // pending #11
        }

        /// <summary>
        /// True while the search tutorial holds searching back.
        /// </summary>
        public bool blockSearch()
        {
            // pending #11
            return false;
        }
    }
}
