/*
 * A singleton holding two static flags about showing unlocked cities and extensions.
 */
using Call911.GameLogic;
using Call911.General;

public class ScenarioManager : Singleton<ScenarioManager> {
    public static bool canShowUnlockedCity;
    public static bool canShowExtensions;
}
