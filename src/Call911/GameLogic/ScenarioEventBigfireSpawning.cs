using System.Collections;

namespace Call911.GameLogic
{
    public partial class ScenarioEventBigfire
    {
        /// <summary>
        /// More fires start near the big one while it grows: every 30 s of game time, a fire of
        /// the event's types when the mega fire has grown since the last look.
        /// </summary>
        IEnumerator spawnMoreFires()
        {
            float lastWork = (fireRepInstance.eventScene.elements["megafire"] as FireJob).work;
            while (isFireNOTResolved())
            {
                yield return waitByGameplayTime(30f);
                if (!isFireNOTResolved())
                {
                    yield break;
                }
                float work = (fireRepInstance.eventScene.elements["megafire"] as FireJob).work;
                if (work > lastWork)
                {
                    spawnNear(fireRepInstance.eventScene.reportBase, 60f);
                }
                lastWork = work;
            }
        }
    }
}
