/*
 * Runs a blizzard scenario event. When its countdown expires, it reweights report generation
 * toward weather calls and starts blizzard music. Every 30 seconds of gameplay time it may also
 * strand a slow police unit that is on its way, sending it to a generated block report. The
 * constructor picks the duty numbers the event covers: 1–2 in career, 0–1 otherwise.
 * loadEventConversations uses the event log's duty number to queue the first- or second-day
 * conversation set. iterate starts the coroutines once, guarded by roll, and the blizzard
 * coroutine collects the slow units that makeBlizzard later draws from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using Call911.General;
using Call911.Managers;
using Call911.Behaviour;
using Call911.GameLogic;
using Call911.Report;
using UnityEngine;
using UnityEngine.UI;
using Call911.Police;
using EventTypes;
using Assets.Scripts.GameLogic;

namespace Call911.GameLogic
{
	public class ScenarioEventBlizzard : ScenarioEvent
	{
		/// <summary>
		/// Units whose first vehicle type has a speedModif below 1, collected when the blizzard
		/// starts.
		/// </summary>
		private List<PoliceBase> blockableSquad = new List<PoliceBase> ();

		public ScenarioEventBlizzard ()
		{
			if (LevelData.isCareer) {
				for (int i = 1; i < 3; i++) {
					this.duties.Add (i);
				}
			} else {
				for (int i = 0; i < 2; i++) {
					this.duties.Add (i);
				}
			}

			this.warningBeforeStart = true;
			// Report ids whose popularity is raised once the blizzard begins.
			this.eventsTypes = new string[]{ "rep_bridgejam", "rep_broken", "rep_caraccident", "rep_car_accident", "rep_car_bump", "rep_tree",
				"rep_electric", "rep_elevator", "rep_pedehit", "rep_twist", "rep_contrincident", "rep_flulike", "rep_collapse", "rep_fall" };
		}

		public override void iterate ()
		{
			// The countdown shrinks on every call, but the start also waits for roll and for no
			// rolling conversation; clearing roll makes it fire once.
			if ((this.toStart -= GameManager.instance.getGameTimeDelta ()) < 0.0f && this.roll && !GameManager.instance.isRollingConversation ()) {
				this.roll = false;
				string[] domesticTypes = { "rep_house_invade", "rep_family_abuse", "rep_beating" };

                // Every report type is reweighted: type anch to 10, bridge jams to 3, other
                // blizzard ids to 7–9, domestic ids to 1–6, and the rest to 0.
                foreach (ReportType rep in GameManager.instance.reportGenerator.reportTypes.Values) {
					if (rep.type == "anch") {
						rep.popularity = 10;

					} else if (this.eventsTypes.Contains (rep.id)) {
						if (rep.id == "rep_bridgejam") {
							rep.popularity = 3;
						} else {
							rep.popularity = UnityEngine.Random.Range (7, 10);
						}
					} else if (domesticTypes.Contains (rep.id)) {
						rep.popularity = UnityEngine.Random.Range (1, 7);
					} else {
						rep.popularity = 0;
					}
				}

                // Called only after all weights are set.
                GameManager.instance.reportGenerator.updatePopularity ();
                GameManager.instance.StartCoroutine (this.blizzard ());
			}
		}

		IEnumerator blizzard ()
		{
			Debug.LogWarning ("BLIZZARD START!");
            ScenarioEventBehaviour.instance.playBackgroundMusic("Audio/bg_blizzard");

            // Reads vehicles[0], so every listed unit's squad needs a vehicle here.
            for (int i = 0; i < GameManager.instance.policeList.Count; i++) {
				if (GameManager.instance.policeList [i].squad.vehicles [0].ofType.speedModif < 1f) {
					this.blockableSquad.Add (GameManager.instance.policeList [i]);
				}
			}

            GameManager.instance.StartCoroutine (this.makeBlizzard ());

            // makeBlizzard runs as its own coroutine, so it keeps going while this one plays
            // conversations.
            yield return this.playConversations (null, 10f);
		}

		IEnumerator makeBlizzard ()
		{
			// Every 30 s of gameplay time one slow squad is drawn at random; it only gets stuck if
			// it is currently on its way. With no slow squad, none is.
			while (GameManager.instance.timeLeft > 0.0f) {
				yield return waitByGameplayTime (30f);
				// The list is filled only at the blizzard start, so an empty list ends the
				// coroutine instead of checking again.
				if (this.blockableSquad.Count == 0)
					yield break;
				int randomUnitIndex = UnityEngine.Random.Range (0, this.blockableSquad.Count);
				PoliceBehaviourComponent behavior = this.blockableSquad [randomUnitIndex].GetComponent<PoliceBehaviourComponent> ();

				if (behavior.getState () == behavior.stateOnway) {
					if (Preferences.showStuckInSnowPopUp) {

						// With the pop-up enabled and a conversation rolling, the drawn unit is
						// not stranded this tick.
						if (!GameManager.instance.isRollingConversation ()) {
							ReportBase stuckReport = this.SpawnStuckInSnow (this.blockableSquad [randomUnitIndex]);
							GameManager.instance.showReportPanel (stuckReport.reportInstance);

							// Waits frame by frame until the report window has built its on-site
							// panel, because the details panel is opened next.
							while (stuckReport.reportInstance.reportWindow.onSiteDetailsPanel == null) {
								yield return null;
							}

							// Game time is paused while the pop-up shows; the old multiplier is
							// captured so the pop-up callback can restore it.
							float lastTimeSpeedMx = GameManager.instance.getTimeMultiplexer ();
							GameManager.instance.SetTimeSpeedMx (0, false);

							stuckReport.reportInstance.reportWindow.showReportDetailsPanel ();

							yield return new WaitForSeconds (0.5f);
							stuckReport.showAndFollow ();

                            yield return new WaitForSeconds (1f);

							PopUpManager.instance.displayPopUp (LocalizationEditor.LEManager.Get ("popup.message.stuckinsnow"),
								delegate () { this.TurnOffStuckInSnowPopUp (lastTimeSpeedMx); }, true);
						}
					} else {
						// Without the pop-up, the unit is stranded with no pause or camera follow.
						this.SpawnStuckInSnow (this.blockableSquad [randomUnitIndex]);
					}
				}
			}
		}

		/// <summary>
		/// Turns the pop-up off for this session and later ones through PlayerPrefs, then restores
		/// the saved speed.
		/// </summary>
		private void TurnOffStuckInSnowPopUp (float timeSpeed)
		{
			Preferences.showStuckInSnowPopUp = false;
			PlayerPrefs.SetInt ("showStuckInSnowPopUp", 0);

			GameManager.instance.SetTimeSpeedMx (timeSpeed, false);
		}

		private ReportBase SpawnStuckInSnow (PoliceBase squadToBlock)
		{
			// The block report is placed at the unit's position and the unit is ordered to it. Its
			// map position is then converted to latitude and longitude for an address with a
			// random house number from 100 to 299.
			var report = GameManager.instance.reportGenerator.newReportByID ("rep_squadblock");
			report.ignorable = false;
			ReportBase event_minor = report.createReportBase (squadToBlock.transform.position, true);

			squadToBlock.GetComponent<PoliceBehaviourComponent> ().GoToReport (event_minor);
			var position = GameManager.instance.VectToLatLon (event_minor.transform.position.x, event_minor.transform.position.y);
			report.lon = position.x;
			report.lat = position.y;
			report.address = report.setAdress (UnityEngine.Random.Range (100, 300).ToString (), GameManager.instance.cityData.getWayNameFor (report.lat, report.lon));

			return event_minor;
		}

		public override void loadEventConversations ()
		{

            // Expects an event_blizzard log entry. Its dutyNo matches the numbers added in the
            // constructor, so any other value queues nothing.
            EventLog eventLog = GameManager.instance.levelData.eventsLog.Find(x => x.id == "event_blizzard");

            if (LevelData.isCareer) {
                if (eventLog.dutyNo == 1) {
                    this.FirstDayConversations();

                }
                else if (eventLog.dutyNo == 2) {
                    this.SecondDayConversations();
                }
            } else {
                if (eventLog.dutyNo == 0)
                {
                    this.FirstDayConversations();

                }
                else if (eventLog.dutyNo == 1)
                {
                    this.SecondDayConversations();
                }
            }
			
		}

        private void FirstDayConversations() {
            this.dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.loadConversationByID("anch1iceman", null, false));
            this.dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.loadConversationByID("anch3nopower", null, false));

            // Outside daily routine, fixed id lists go to the truck conversation; in daily routine
            // it loads with null, and the duty is padded with generic calls.
            if (LevelData.careerMode != CareerModes.DAILYROUTINE) {
                this.dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.loadConversationByID("anch2truck", new List<string>() { "intro2", "noadress", "yesing", "ask1", "desc1", "desc3", "trap", "outside", "car1", "car2", "yesleakp", "noleak", "water" }, false));
            }
            else {
                this.dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.loadConversationByID("anch2truck", null, false));
                // Pads up to timeLeft / callTimesMax conversations, truncated; timeLeft 600 and
                // callTimesMax 60 give 10, minus the 3 queued, so 7 are added. A negative
                // difference adds none.
                int difference = (int)(GameManager.instance.timeLeft / GameManager.instance.levelData.callTimesMax) - this.dutyConversations.Count;

                for (int i = 0; i < difference; i++) {
                    this.dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.getConversation());
                }
            }
        }

        private void SecondDayConversations() {

            if (LevelData.careerMode != CareerModes.DAILYROUTINE) {
                this.dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.loadConversationByID("genhomeless", new List<string>() { "introc", "introa", "lay", "lay2", "agressivehom"}, false));
                this.dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.loadConversationByID("gensearch", new List<string>() { "napped", "daught", "baby", "grandma" }, false));
                this.dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.loadConversationByID("anch2truck", new List<string>() { "intro", "adress", "nosign", "ask2", "desc2", "exp", "outside", "poison1", "car3", "leak" }, false));
            }
            else {
                this.dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.loadConversationByID("genhomeless", null, false));
                this.dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.loadConversationByID("gensearch", null, false));

                // Same padding as the first day, counting the two conversations queued here.
                int difference = (int)(GameManager.instance.timeLeft / GameManager.instance.levelData.callTimesMax) - this.dutyConversations.Count;

                for (int i = 0; i < difference; i++) {
                    this.dutyConversations.Add(GameManager.instance.levelData.scenarioConversations.getConversation());
                }
            }
        }
	}
}
