/*
 * Runs a concert scenario built around one persistent event report. generateOnDeploy loads the
 * "concert" conversation's report and drops its conversation. It then places the report (fixed
 * coordinates on the Miami campaign map, otherwise a city-centre park), hides its time label and
 * opens its event window. iterate waits out toStart and starts concert, which freezes the scene
 * elements with huge timers, spawns reports around the site, plays the duty calls and removes the
 * report once the level time is used up. concertReport is static and is set only in
 * generateOnDeploy, so that must run before concert and loadEventConversations use it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.GameLogic;
using Call911.Generators;
using Call911.Report;
using Call911.Managers;
using UnityEngine;
using Call911.General;
using Vectrosity;
using Pathfinding.Serialization.JsonFx;

namespace Call911.GameLogic
{
	public class ScenarioEventConcert : ScenarioEvent
	{
		static ReportInstance concertReport;
	
		public ScenarioEventConcert () : base()
		{
			// The event is registered for duties 0 and 1, matching the two branches of
			// loadEventConversations.
			for(int i = 0 ; i < 2 ; i++)
				duties.Add(i);

			warningBeforeStart = true;
			eventsTypes = new string[]{"rep_drinking_in_public", "rep_pickpocket", "rep_vandals", "rep_drug_usage", "rep_drug_dealer", "rep_beating", "rep_fight", "rep_drunken_driver", "rep_rape", "rep_bombing_threat", "rep_assault", "rep_epilepsy", "rep_drunkdriver", "rep_pedehit", "rep_broken", "rep_twist", "rep_overuse", "rep_intoxication", "rep_uncons", "rep_caraccident", "rep_carblock", "rep_trashfire", "rep_gunwound", "rep_shoplifting", "rep_atm", "rep_wrongway", "rep_loud_party", "rep_smashed", "rep_panic", "rep_psex", "rep_lying", "rep_notickets", "rep_pole", "rep_drowning"};
		}
		
		override public void generateOnDeploy()
		{
		    // Only the conversation's report instance is kept.
		    concertReport = GameManager.instance.levelData.scenarioConversations.loadConversationByID("concert").reportInstance;
			
		    // With no conversation and ignorable off, the report stays on the board as a
		    // standalone event.
		    concertReport.conversation = null;
			concertReport.ignorable = false;

		    // On the Miami campaign map the site uses fixed coordinates, a fixed street from
		    // ways[764] and a random house number from 100 to 299.
		    if(Preferences.cityID == "campaign_miami") 
			{
				List<MapPoint>  pois = GameManager.instance.cityData.POIs["park"];
				Way way = GameManager.instance.cityData.ways[764];
				
				concertReport.lat = 25.77578;
				concertReport.lon = -80.18496;
				concertReport.address = concertReport.setAdress( UnityEngine.Random.Range(100, 300).ToString(), way.name);
				// The report base is anchored to the path nearest the fixed map point.
				concertReport.createReportBase(ReportBase.getNearestPath( GameManager.instance.latLonToVect(concertReport.lat, concertReport.lon)), true);
			}
			else
			    concertReport.setInCityCentre("park");

			ScenarioEvent.setEventIcon(concertReport, ScenarioEvent.iconType.scenarioEvent);
			
			//hack so we dont get report time warning for evens
			for(int i = 0; i < ReportsTab.instance.tabController.container.childCount; i++)
			{
				// Stops at the first panel whose related report is the concert report.
				if(ReportsTab.instance.tabController.container.GetChild(i).GetComponent<ReportPanel>().related.reportInstance == concertReport)
				{
				    ReportsTab.instance.tabController.container.GetChild(i).GetComponent<ReportPanel>().time.gameObject.SetActive(false);
					break;
				}
			}
			
			setEventWindow(concertReport,true,true,true);
	    }

		override public void iterate()
		{
			// Same one-shot start as other events: the countdown ends, roll is cleared, and no
			// conversation is rolling.
			if((toStart -= GameManager.instance.getGameTimeDelta()) < 0 && roll && !GameManager.instance.isRollingConversation()) 
			{
				roll = false;
				GameManager.instance.StartCoroutine(concert());
			}
		}

		IEnumerator concert() 
		{
		    Debug.LogWarning("CONCERT START!");
		    // Gives the report 500 units to react when the concert starts.
		    concertReport.timeLeftToReact = 500f;
			 
		    ScenarioEventBehaviour.instance.playBackgroundMusic("Audio/bg_festival", true);
 
		    // Fire jobs get a workChange of a million and every other element a timeToResolve of a
		    // million.
		    foreach(EventElement item in concertReport.eventScene.elements.Values) 
			{
			    if(item.GetType() == typeof(FireJob))
				    (item as FireJob).workChange = 1e+06f;
				else
				    item.timeToResolve = 1e+06f;
			}
				
			GameManager.instance.StartCoroutine(spawnAround(concertReport.eventScene.reportBase, 10, 15));
			
			yield return ScenarioEvent.waitByGameplayTime(10);
			
			//conversation unfold
			yield return playConversations(null, 10);
			
			// timeLeft is read once here, so the report is removed only after the whole remaining
			// level time has passed.
			yield return ScenarioEvent.waitByGameplayTime(GameManager.instance.timeLeft);
			
			removeEventReport(concertReport);
		}
		
		public override void loadEventConversations() 
		{
			EventLog eventLog = GameManager.instance.levelData.eventsLog.Find(x => x.id == "event_concert");
			
			if(eventLog.dutyNo == 0)
			{
			    Conversation noiseCall = GameManager.instance.levelData.scenarioConversations.loadConversationByID("mia1noise");
				// Reads concertReport's report base, so generateOnDeploy must have run first; the
				// noise call lands 0.006 from the site.
				noiseCall.reportInstance.setCallNextToReport(concertReport.eventScene.reportBase, 0.006f);
				
			    dutyConversations.Add(noiseCall);
				
			    dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.loadConversationByID("genvandals", new List<string>(){ "2a", "pedestrian", "destroybuild", "park", "shop"}));
						
				Conversation barAlarm = GameManager.instance.levelData.scenarioConversations.loadConversationByID("mia2alarm");
				
				if(Preferences.cityID == "campaign_miami") 
				{
				    // On the Miami map the alarm is pinned to the named park, and turning
				    // randLocation off keeps these coordinates.
				    MapPoint poi = GameManager.instance.cityData.POIs["park"].Find(x => x.name == "Bay Front Park");
					Way way = GameManager.instance.cityData.ways[poi.wayidx];
				    barAlarm.reportInstance.randLocation = false;
					barAlarm.reportInstance.lat = poi.lat;
					barAlarm.reportInstance.lon = poi.lon;
					barAlarm.reportInstance.address = barAlarm.reportInstance.setAdress( UnityEngine.Random.Range(100, 300).ToString(), way.name);
				}
				else
					barAlarm.reportInstance.setCallNextToReport(concertReport.eventScene.reportBase, 0.002f);

				dutyConversations.Add(barAlarm);
			}
			else if(eventLog.dutyNo == 1)
			{
				Conversation waterCall = GameManager.instance.levelData.scenarioConversations.loadConversationByID("mia4water", new List<string>(){ "introa", "introc", "conyes", "shark", "nothing"});

				dutyConversations.Add(waterCall);

				dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.loadConversationByID("mia3snake"));
				dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.loadConversationByID("genbreath", new List<string>(){ "2gym", "2house", "2street", "3gym", "heartattackgym", "heartattackhouse", "heartattackstreet"}));
			}
		}
		
	    /// <summary>
	    /// Counts how many of the three services have any squad on site: all three gives 0.05, two
	    /// gives 0.3, one gives 0.6, none gives 0.9. For example, police and fire with no medical
	    /// squad gives 0.3.
	    /// </summary>
	    public override float spawnChance(ReportInstance hostingEvent, Squad[] squadsOnSite)
		{
			int pCount = GameManager.getSpecificTeamCount("police", squadsOnSite);
			int mCount = GameManager.getSpecificTeamCount("medical", squadsOnSite);
			int fCount = GameManager.getSpecificTeamCount("fire", squadsOnSite);
			
			if(pCount > 0 && mCount > 0 && fCount > 0)
			    return 0.05f;
			else if((pCount == 0 && mCount > 0 && fCount > 0) || (pCount > 0 && mCount == 0 && fCount > 0) || (pCount > 0 && mCount > 0 && fCount == 0))
				return 0.3f;
			else 
			if((pCount > 0 && mCount == 0 && fCount == 0) || (pCount == 0 && mCount > 0 && fCount == 0) || (pCount == 0 && mCount == 0 && fCount > 0))
				return 0.6f;
			else 
			if(pCount == 0 && mCount == 0 && fCount == 0)
				return 0.9f;
				
			return 0f;
		}
	}
}
