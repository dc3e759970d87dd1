/*
 * Checks how a report is worked once a squad is on site. Each fact builds a scene with OnSite,
 * adjusts scene elements or squad members, advances simulated frames, and then reads timers,
 * health, squad state, level statistics and achievements from the shared game. OnSite has to run
 * before anything indexes game.policeList, because it deploys the units and starts the duty that
 * fills that list. Element keys such as "injured", "fire" and "criminal" come from the report
 * types named in each call.
 */
using System.Linq;
using Call911.GameLogic;
using Call911.Police;
using Call911.Report;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class SiteTests : GameTest
{
    /// <summary>
    /// A report of the type with the squad of the unit on site.
    /// </summary>
    private EventScene OnSite(string reportId, int unit)
    {
        // Every unit is switched off first, so the chosen unit is the only one put on site. Its
        // state is set before its squad is added to the scene.
        Deploy();
        StartDuty();
        game.policeList.ForEach(each => each.behaviour.stateOff.setActive());
        EventScene scene = game.addReportByID(reportId).eventScene;
        game.policeList[unit].behaviour.stateOnsite.setActive();
        scene.addSquad(game.policeList[unit].squad);
        return scene;
    }

    [Fact]
    public void ASquadResolvesTheSceneAsFastAsItsMembersBuffsAndTheReportIsCollected()
    {
        EventScene scene = OnSite("rep_broken", 2);
        Injuried injured = (Injuried)scene.elements["injured"];
        // With hpChange at zero the injured element's health stays fixed during the frames, so the
        // resolve timer is the only thing being measured.
        injured.hpChange = 0f;
        float left = injured.timeToResolve;
        PoliceSquad medics = game.policeList[2].squad;

        Frames(1, 1f);

        // Each member takes 1 plus its firstaid off the timer per simulated second. For example,
        // two medics with firstaid 0.5 remove (1 + 0.5) × 2 = 3 in one 1-second frame.
        Assert.Equal(left - medics.members.Sum(medic => 1f + medic.firstaid), injured.timeToResolve, 3);
        // This value is read from unit 0, which is switched off and not on the scene.
        Assert.Equal(1.5f, game.policeList[0].squad.members[0].getBehavior().getEfficiencyFor("CRIMINAL"));
        // Ten more seconds are expected to run the timer out. Resolving counts one report and one
        // first aid, and sends the ambulance back to PATROL.
        Frames(10, 1f);
        Assert.Equal(1, game.levelData.statistics.reportsDoneTotal);
        Assert.Equal(1, game.levelData.statistics.firstAidGiven);
        Assert.Equal("PATROL", game.policeList[2].behaviour.getStateName());
    }

    [Fact]
    public void FiremenPutOutFiresWhereOthersCantAndTheirGearKeepsTheHeatOff()
    {
        EventScene scene = OnSite("rep_trashfire", 3);
        FireJob fire = (FireJob)scene.elements["fire"];
        TeamMember fireman = game.policeList[3].squad.members[0];
        Frames(1, 1f);
        // One second on site must reduce the fire's work below 20 and cost the fireman health from
        // the heat.
        Assert.True(fire.work < 20f);
        Assert.True(fireman.fighter.healthPoints < 100f);

        // A plain Policeman resists fire by 0.25 and this fireman by 0.5. Each gear item replaces
        // the previous one in equipment2, so every item must beat the value the one before it
        // gave.
        Assert.Equal(0.25f, new Policeman().getFireResistance());
        Assert.Equal(0.5f, fireman.getFireResistance());
        foreach (string gear in new[] { "e_searchvest", "e_firemask", "e_firesuit" })
        {
            float before = fireman.getFireResistance();
            fireman.equipment2 = new EquipmentInstance { ofTypeId = gear };
            Assert.True(fireman.getFireResistance() > before);
        }

        // Unit 0's squad is added to a second fire scene directly, but the test expects the scene
        // to drop it. Unit 2, sent with GoToReport, should then be the only assigned unit.
        EventScene other = game.addReportByID("rep_parkonfire").eventScene;
        other.addSquad(game.policeList[0].squad);
        game.policeList[2].GoToReport(other.reportBase);
        Frames(1, 1f);
        Assert.Empty(other.getSquads());
        Assert.Equal(new[] { game.policeList[2] }, other.reportInstance.assigned);
    }

    [Fact]
    public void AnArmedCriminalShootsAndTheVehiclesArmourSometimesStopsTheHit()
    {
        EventScene scene = OnSite("rep_fight", 0);
        Criminal criminal = (Criminal)scene.elements["criminal"];
        criminal.armed = true;
        // The criminal is armed with marksmanship set to 1, so three seconds of fighting should
        // wound at least one member of unit 0.
        criminal.fighter.marksmanship = 1f;
        Frames(3, 1f);
        Assert.Contains(game.policeList[0].squad.members, member => member.fighter.healthPoints < 100f);
        Assert.True(game.policeList[0].squad.isFighting());

        // Unit 1's member is not on the scene and is hit directly 100 times, with health reset
        // before each shot. Between 80 and 99 hits means armour must block at least one shot and
        // at most 20.
        TeamMember target = game.policeList[1].squad.members[0];
        int hits = 0;
        for (int i = 0; i < 100; i++)
        {
            // The chained assignment both resets health to 100 and keeps 100 as the baseline for
            // detecting a hit.
            float before = target.fighter.healthPoints = 100f;
            target.takeDamage(criminal, criminal.getWeapon());
            hits += target.fighter.healthPoints < before ? 1 : 0;
        }
        Assert.InRange(hits, 80, 99);
    }

    [Fact]
    public void AMemberBelowHalfHealthCantWork()
    {
        EventScene scene = OnSite("rep_broken", 2);
        // 49 is just below half of the 100 health units start with. The timer must not move, and
        // canWork must report false.
        game.policeList[2].squad.members.ForEach(medic => medic.fighter.healthPoints = 49f);
        float left = scene.elements["injured"].timeToResolve;

        Frames(1, 1f);

        Assert.Equal(left, scene.elements["injured"].timeToResolve);
        Assert.False(game.policeList[2].squad.canWork());
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void AHeavilyInjuredMemberLeavesHisSquadAndAnInjuredTakesHisPlace(bool reinforcement)
    {
        EventScene scene = OnSite("rep_fight", 0);
        PoliceSquad squad = game.policeList[0].squad;
        // Both values of the reinforcements flag are run. Only a squad without reinforcements
        // should return its removed member to unassignedPoliceman.
        squad.reinforcements = reinforcement;
        TeamMember member = squad.members[0];

        // Four pistol hits with no attacker are what this test uses to push the member past the
        // heavy-injury point.
        member.fighter.takeDamage(null, new EquipmentInstance { ofTypeId = "e_pistol" });
        member.fighter.takeDamage(null, new EquipmentInstance { ofTypeId = "e_pistol" });
        member.fighter.takeDamage(null, new EquipmentInstance { ofTypeId = "e_pistol" });
        member.fighter.takeDamage(null, new EquipmentInstance { ofTypeId = "e_pistol" });

        Assert.DoesNotContain(member, squad.members);
        Assert.Equal(!reinforcement, game.levelData.unassignedPoliceman.Contains(member));
        // The new injured element is keyed by the member's name and reuses the member's own
        // fighter object rather than a new one.
        Injuried injured = (Injuried)scene.elements[member.appearance.name];
        Assert.Same(member.fighter, injured.fighter);
        Assert.Equal(TeamMemberEvent.TeamMemberEventType.HEAVILY_INJURED, game.levelData.statistics.teamMemberEvents.Last().type);
    }

    [Fact]
    public void WorkBringsRanksAndTheTopRankItsAchievement()
    {
        EventScene scene = OnSite("rep_broken", 2);
        TeamMember medic = game.policeList[2].squad.members[0];
        // Experience starts at 5999 with rank 5, so one second of work should lift the rank to 6.
        // That should log exactly one NEW_LEVEL event and complete the achievement.
        medic.experience = 5999f;
        medic.appearance.rank = 5;

        Frames(1, 1f);

        Assert.Equal(6, medic.appearance.rank);
        Assert.Equal(TeamMemberEvent.TeamMemberEventType.NEW_LEVEL, game.levelData.statistics.teamMemberEvents.Single().type);
        IAchievement[] reported = null;
        // reported is read straight after this call, so the assertion relies on the callback
        // having already run.
        Social.LoadAchievements(achievements => reported = achievements);
        Assert.Contains(reported, achievement => achievement.id == "YOUR_ACHIEVEMENT_ID_ADVANCED" && achievement.completed);
    }

    [Fact]
    public void AMemberWhoDiesOnSiteCountsForTheSacrificeAtTheEndOfTheDuty()
    {
        EventScene scene = OnSite("rep_fight", 0);
        TeamMember member = game.policeList[0].squad.members[0];
        // Health 1 followed by any damage kills the member. Removing the criminal leaves nothing
        // to work, so the next frame resolves the scene with the opinion lowered by exactly 1 for
        // the one death.
        member.fighter.healthPoints = 1f;
        member.fighter.takeDamage(null, null);
        scene.removeElement(scene.elements["criminal"]);

        Frames(1, 1f);
        Assert.Equal(1, game.levelData.statistics.death);
        Assert.Equal(ReportInstance.ResolveType.RESOLVED, scene.reportInstance.wayResolved);
        Assert.Equal(scene.reportInstance.ofType.opinionResolved - 1f, scene.reportInstance.finalOpinion);
        EndDuty();

        IAchievement[] reported = null;
        Social.LoadAchievements(achievements => reported = achievements);
        Assert.Contains(reported, achievement => achievement.id == "YOUR_ACHIEVEMENT_ID_SACREFICE" && achievement.completed);
    }
}
