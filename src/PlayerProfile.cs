/*
 * Holds saved player progress and builds the ordered city scenario list. Save writes the public
 * instance fields as XML under the persistent data path. CreateScenario places DLC cities, whose
 * IDs come from the static lists, among the base cities according to which DLCs are owned.
 * checkAchievements fills and saves the achievement list when it is missing or empty.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Call911.General;
using Call911.GameLogic;
using Stores;

public class PlayerProfile
{
    public Campaign campaign = new Campaign();
    public int experience;
    public List<Achievement> achievementList;
    public bool tutorialPassed;
    
    // Эти два списка актуальных ID городов, которые можно купить
    public static readonly ReadOnlyCollection<string> elmCities;
    public static readonly ReadOnlyCollection<string> sarCities;
    /// <summary>
    /// GetDlcCities reads these lists by position: elm holds Miami then Boston, and sar holds
    /// Anchorage then Detroit, so reordering them would swap city IDs.
    /// </summary>
    static PlayerProfile()
    {
        List<string> tmp = new List<string>();
        tmp.Add("campaign_miami");
        tmp.Add("158809705");
        elmCities = new ReadOnlyCollection<string>(tmp);
        tmp = new List<string>();
        tmp.Add("150921144");
        tmp.Add("campaign_detroit");
        sarCities = new ReadOnlyCollection<string>(tmp);
    }
    public void Save()
    {
        XmlSerializer s = new XmlSerializer(typeof(PlayerProfile));

        // FileMode.Create replaces any existing profile file.
        using (FileStream fs = new FileStream(Application.persistentDataPath + "/PlayerProfile.xml", FileMode.Create))
        {
            s.Serialize(fs, this);
        }
    }

    internal Achievement getAchivBId(string Id)
    {
        // With no match, FindIndex returns -1 and the indexer throws; with duplicate IDs, the
        // first match wins.
        return achievementList[achievementList.FindIndex(item => item.id == Id)];
    }

    public List<Scenario> CreateScenario()
    {
        List<Scenario> tmp = new List<Scenario>();

        var cities = GetBaseCities();
        var DlcCities = GetDlcCities();
        // Only the first base city is unlocked here.
        cities[0].locked = false;
        
        tmp.Add(cities[0]); // kapolei
        // With both DLCs the order is Kapolei, Miami, Albuquerque, Anchorage, Chicago, Detroit,
        // San Francisco, New York, Boston, Washington; with neither, only the six base cities.
        if(Singleton<GameContent>.instance.hasDLCELM())
        {
            tmp.Add(DlcCities[0]);
        }
        tmp.Add(cities[1]); // abq
        if (Singleton<GameContent>.instance.hasDLCSaR())
        {
            tmp.Add(DlcCities[1]);
        }
        tmp.Add(cities[2]); // chicago
        if (Singleton<GameContent>.instance.hasDLCSaR())
        {
            tmp.Add(DlcCities[2]);
        }
        tmp.Add(cities[3]); // sf
        tmp.Add(cities[4]); // NY
        if (Singleton<GameContent>.instance.hasDLCELM())
        {
            tmp.Add(DlcCities[3]);
        }
        tmp.Add(cities[5]); // dc
        return tmp;
    }
    public List<Scenario> GetBaseCities()
    {
        var ret = new List<Scenario>();

        ret.Add(new Scenario("Kapolei", "150921582"));
        ret.Add(new Scenario("Albuquerque", "151364049"));
        ret.Add(new Scenario("Chicago", "153388690"));
        ret.Add(new Scenario("San Francisco", "26819236"));
        ret.Add(new Scenario("New York", "61785451"));
        ret.Add(new Scenario("Washington", "158368533"));


        return ret;
    }
    public List<Scenario> GetDlcCities()
    {
        var ret = new List<Scenario>();

        ret.Add(new Scenario("Miami", elmCities[0]));
        ret.Add(new Scenario("Anchorage", sarCities[0]));
        ret.Add(new Scenario("Detroit", sarCities[1]));
        ret.Add(new Scenario("Boston", elmCities[1]));

        return ret;
    }

    internal void checkAchievements()
    {
        if (achievementList == null || achievementList.Count == 0)
        {
            // Copies the manager's current achievements into a new list and saves at once, so the
            // seeded list persists.
            achievementList = new List<Achievement>(Singleton<AchievementManager>.instance.allAchievements.Values);
            Save();
        }
    }
}
