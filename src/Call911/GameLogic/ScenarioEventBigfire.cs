/*
 * Runs a scripted big-fire scenario on top of the base ScenarioEvent machinery. iterate counts
 * down a random delay, then mutes every report type of type "fire" and starts the bigfire
 * coroutine. That coroutine plays the "det1fireworks" call, retrying once if it ended with no
 * reaction, and adopts that call's report as fireRepInstance. It then escalates the report's
 * "megafire" element and launches coroutines for nearby spawning, extra fires and the delayed
 * support call. fireRepInstance is shared state read by spawnChance, waitForSupport and
 * isFireNOTResolved. dutyConversations must already be filled by loadEventConversations, because
 * bigfire and waitForSupport look calls up in it by id.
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
	public partial class ScenarioEventBigfire : ScenarioEvent
	{
		public ReportInstance fireRepInstance;
	
		public ScenarioEventBigfire () : base()
		{
		    // Career levels tie the event to duty 1 and free play to duty 0, the same split
		    // loadEventConversations checks.
		    if (LevelData.isCareer) 
				duties.Add(1);
			else
				duties.Add(0);
				
			// The integer overload excludes the upper bound, so the delay is 15 to 24 game-time
			// units.
			toStart = UnityEngine.Random.Range(15, 25);
			eventsTypes = new string[]{"rep_firealarmtru", "rep_firehouse", "rep_firebuilding", "rep_warehouse", "rep_trashfire", "rep_parkonfire", "rep_gasstation", "rep_schoolfire", "rep_prisonfire", "rep_parkinglot"};
		}

		override public void iterate ()
		{
		    // The delay shrinks by each tick's game time, and clearing roll guarantees a single
		    // start; the start also waits while any other conversation is rolling.
		    if((toStart -= GameManager.instance.getGameTimeDelta()) < 0 && roll && !GameManager.instance.isRollingConversation()) 
			{
				roll = false;
				
				//set popularity of fire calls to 0
				foreach(ReportType reportType in GameManager.instance.reportGenerator.reportTypes.Values)
				{
				    // Popularity is set to 0 for every type whose type string is "fire", and
				    // nothing here restores it.
				    if(reportType.type == "fire")
					   reportType.popularity = 0;
				}
					   

				GameManager.instance.StartCoroutine(bigfire());
			}
		}
		
		/// <summary>
		/// Detaches the call's conversation and places the report on a city-centre building with
		/// the scenario icon, as if the player had taken the call.
		/// </summary>
		public void setIfNoConversation()
		{
		    fireRepInstance.conversation = null;
			
			fireRepInstance.setInCityCentre("building");
			
			ScenarioEvent.setEventIcon(fireRepInstance, ScenarioEvent.iconType.scenarioEvent);	   
		}
	
		IEnumerator bigfire() 
		{
		    Debug.LogWarning("BIGFIRE START!");
			// Taking the call out of dutyConversations leaves only the remaining duty calls in
			// that list.
			Conversation fireworksCall = dutyConversations.Find(x => x.id == "det1fireworks");
			dutyConversations.Remove(fireworksCall);
			
			//first firework with stupidDM
			Debug.LogWarning("FIRST CALL");
			GameManager.instance.newCallButton.newCall(fireworksCall);
			
			// Pushes the next scenario call 1000 units away while the fireworks sequence is still
			// open.
			GameManager.instance.levelData.scenarioConversations.timeToNextCall = 1000f;
			
			// Polls every frame until the report gets any resolution or its conversation stops
			// rolling.
			while(fireworksCall.reportInstance.wayResolved == ReportInstance.ResolveType.NONEYET && fireworksCall.rolling) 
				yield return null;
				
			// On NOREACTION the report is taken off removedReports and, after 5 game-time units, a
			// fresh copy of the call is placed; there is only this one retry.
			if(fireworksCall.reportInstance.wayResolved == ReportInstance.ResolveType.NOREACTION) 
			{
				//fallback if stupidDM did not autoresolve fireworks
				 GameManager.instance.levelData.statistics.removedReports.Remove(fireworksCall.reportInstance);
				 yield return ScenarioEvent.waitByGameplayTime(5);
				 
  			     fireworksCall = GameManager.instance.levelData.scenarioConversations.loadConversationByID("det1fireworks");
			     Debug.LogWarning("SECOND CALL");
	             GameManager.instance.newCallButton.newCall(fireworksCall);
		
			     while(fireworksCall.reportInstance.wayResolved == ReportInstance.ResolveType.NONEYET && fireworksCall.rolling) 
				     yield return null;
			}
			
			//manage the fire report instance
			fireRepInstance = fireworksCall.reportInstance;
			
			//play audio
			ScenarioEventBehaviour.instance.GetComponent<AudioSource>().clip = (AudioClip)Resources.Load("Audio/fireworks_start", typeof(AudioClip));
			// The clip is waited on at the end of bigfire, so the remaining calls start only after
			// it finishes.
			ScenarioEventBehaviour.instance.GetComponent<AudioSource>().Play();
			
			//wait a bit 
			yield return ScenarioEvent.waitByGameplayTime(5);
			
			
			//if dude didnt start the process, do as he did and remove conversation from df
			if(fireRepInstance.wayResolved == ReportInstance.ResolveType.NOREACTION || fireRepInstance.wayResolved == ReportInstance.ResolveType.ERROR) 
			{
			    // Still NOREACTION or ERROR after the wait, so the report is placed without its
			    // conversation.
			    setIfNoConversation();
			}
			
			
			//dude started the sequence
			while(fireRepInstance.eventScene.reportBase == null) //wait until base is generated
			{
				// The "megafire" element is read from the scene, which exists only once the report
				// base has been generated.
				yield return null;
			}
			
			FireJob megafire = (FireJob)fireRepInstance.eventScene.elements["megafire"]; 
		
			//set to detectable
			megafire.work = 1000;  //to make it detected
			megafire.workChange = 40; //to make it meedc+ state
			
			// Zeroes the localization timer of whichever fireworks call was used last.
			fireworksCall.timeLeftToLocalize = 0;
			
			if(fireRepInstance.reportWindow) //reinstanciate actions list
				fireRepInstance.reportWindow.talkDetailsPanel.checkCloseButtons();
				
		
			//dont autoignore it
			fireRepInstance.ignorable = false;
			// A fixed 480 units to react, now that the report can no longer be ignored.
			fireRepInstance.timeLeftToReact = 480f;
			
			//spawn some more elements
			GameManager.instance.StartCoroutine(spawnAround(fireRepInstance.eventScene.reportBase, 60, 25));

		
			//spawn more fires according to the state of megafire
			GameManager.instance.StartCoroutine(spawnMoreFires());
			
			//if army came change the ending
			GameManager.instance.StartCoroutine(waitForSupport());
			
			
			//wait until firecrew is dispatched and play conversation
			AudioSource source = ScenarioEventBehaviour.instance.GetComponent<AudioSource>();
			
			while(source.isPlaying)
				yield return null;

			yield return playConversations(null, 10);
		}
		
		/// <summary>
		/// Timeline: if the fire is still burning, it waits 240 units, raises the megafire's
		/// workChange to 10, waits 55 more and then a free moment, and answers the support call at
		/// the earliest 295 units after starting. Once the fire is resolved or gone the support
		/// call is never answered.
		/// </summary>
		IEnumerator waitForSupport() 
		{
		    Conversation supportCall = dutyConversations.Find(x => x.id == "det6support");
			dutyConversations.Remove(supportCall);
		
		    // A localization timer of a million units.
		    supportCall.timeLeftToLocalize = 1e+06f;

			if(isFireNOTResolved()) 
			{
				yield return ScenarioEvent.waitByGameplayTime(240);
				
				if(isFireNOTResolved()) 
				{
					(fireRepInstance.eventScene.elements["megafire"] as FireJob).workChange = 10; //fire escalation
					
					yield return ScenarioEvent.waitByGameplayTime(55);
					
					// Rechecks every 5 units so the support call never interrupts a rolling
					// conversation.
					while(GameManager.instance.isRollingConversation()) 
						yield return ScenarioEvent.waitByGameplayTime(5);
		
					if(isFireNOTResolved()) 
					{
						GameManager.instance.newCallAnswered(supportCall);
					}
				}
			}
		}
		
	    /// <summary>
	    /// Reports of the same type as the fire report get rarer as fire squads arrive: 0 squads
	    /// gives 0.9, 1 gives 0.6, 2 gives 0.3, 3 or more gives 0.05. Other fire reports get 0.05
	    /// with any fire squad, otherwise 0.9. Any other report gets 0. fireRepInstance must
	    /// already be set.
	    /// </summary>
	    public override float spawnChance(ReportInstance reportInstance, Squad[] squadsOnSite)
		{
		    int fCount = GameManager.getSpecificTeamCount("fire", squadsOnSite);
			
			if(reportInstance.ofType.id == fireRepInstance.ofType.id)
			{
			    if(fCount >= 3)
				    return 0.05f;
				else if(fCount == 2)
					return 0.3f;
				else if(fCount == 1)
				    return 0.6f;
				else
					return 0.9f;	
			}
			else if(reportInstance.ofType.type == "fire") 
			{
			    if(fCount > 0)
				   return 0.05f;
				else
				   return 0.9f;
			}
			
			return 0f;
		}

		public override void loadEventConversations() 
		{
			EventLog eventLog = GameManager.instance.levelData.eventsLog.Find(x => x.id == "event_bigfire");
			
			// Loads the calls only on the duty the constructor registered for this mode.
			if(LevelData.isCareer && eventLog.dutyNo == 1)
				FirstDayEvent();
		    else if(!LevelData.isCareer && eventLog.dutyNo == 0)
				FirstDayEvent();
		}
		
		void FirstDayEvent() 
		{
		    // The six calls are added in this order; det1fireworks and det6support are later
		    // pulled out by id.
		    dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.loadConversationByID("det1fireworks"));
		    dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.loadConversationByID("det4interupt"));
		    dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.loadConversationByID("det2trapped"));
		    dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.loadConversationByID("det5garage"));
		    dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.loadConversationByID("det3burnt"));
		    dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.loadConversationByID("det6support"));
		}
		
		bool isFireNOTResolved()
		{
		    // A null report, a missing scene or a missing "megafire" element all count as not
		    // burning, so the check returns false.
		    return (fireRepInstance != null && fireRepInstance.wayResolved != ReportInstance.ResolveType.RESOLVED && fireRepInstance.eventScene != null && fireRepInstance.eventScene.elements.ContainsKey("megafire"));
		}
	}
}
