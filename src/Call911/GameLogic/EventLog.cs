using System;

namespace Call911.GameLogic
{
    /// <summary>
    /// A scenario event met in this city, and the duty of it reached.
    /// </summary>
    [Serializable]
    public class EventLog
    {
        public string id;
        public int dutyNo;

        public EventLog()
        {
        }

        public EventLog(string id, int dutyNo)
        {
            this.id = id;
            this.dutyNo = dutyNo;
        }
    }

    public enum CareerModes
    {
        CHAPTER,
        DAILYROUTINE,
        SINGLECITY
    }
}
