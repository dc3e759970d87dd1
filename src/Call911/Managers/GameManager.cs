/*
 * Runs one city's play cycle as a scene-wide singleton, moving between the management screen,
 * deployment, the live duty and the end-of-duty settlement. Start shows the management screen.
 * startDeployment resets the duty statistics, picks a scenario event and spawns the squads.
 * startDuty turns on dutyMode, and from then on Update counts down timeLeft in scaled game time,
 * advances reports and calls, and reads the keyboard. When time is up or no unit is operative,
 * endDuty runs endDutyCtn, which settles cash, statistics, recruits and health, then returns to
 * management. policeList, reportList, queuedReportsList, DisplayedReport and levelData are shared
 * by nearly every method, and map positions pass through latLonToVect and VectToLatLon.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using LocalizationEditor;
using Call911.General;
using Call911.Police;
using System.IO;
using Call911.Report;
using Call911.GameLogic;
using Call911.GUI;
using Call911.Map;
using Call911.Follower;
using Call911.Behaviour;
using Call911.Assets;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Assets.Scripts.GameLogic;

namespace Call911.Managers {
    /// <summary>
    /// InitializeSingleton subscribes SelectPolice to this object's own gameEvents, so raising
    /// OnPoliceSelect on that hub changes the selected unit.
    /// </summary>
    public class GameManager : Singleton<GameManager>, IEventSubscriber {
		UnitsColors unitsColors;

		/// <summary>
		/// Squad and report speeds and accelerations are divided by this before they are given to
		/// followers; a squad max speed of 100 becomes a follower maxSpeed of 2.
		/// </summary>
		public static float SPEED_DIVIDOR = 50;
        /// <summary>
        /// Update lowers this by the scaled game-time delta during a duty. At zero it is clamped,
        /// and the duty ends only once no reports remain and no conversation or tutorial is
        /// rolling.
        /// </summary>
        public float timeLeft;
        public bool dutyMode;
        public bool deploymentMode;
		public PoliceBase SelectedPoliceTeam;
        public ReportInstance DisplayedReport;
		public ReportBase activeSearchRep;
        /// <summary>
        /// Event hub handed to every spawned unit, report and infrastructure object through
        /// InitializeObject; ClearAll unsubscribes the police components before despawning them.
        /// </summary>
        public GameEvents gameEvents = new GameEvents();
        public List<PoliceBase> policeList = new List<PoliceBase>();
        public List<ObjectBase> infastructureList = new List<ObjectBase>();
        public List<ReportBase> reportList = new List<ReportBase>();
        /// <summary>
        /// Reports not yet opened by the player. The new-report button shows their count,
        /// newReportGet opens the first one, and showReportPanel removes a report once it is shown.
        /// </summary>
        public List<ReportInstance> queuedReportsList = new List<ReportInstance>();
		/// <summary>
		/// Answered conversations whose iterate runs every frame in Update; startDuty replaces the
		/// list with an empty one.
		/// </summary>
		public List<Conversation> unlocalizedCalls = new List<Conversation>();
		public InfoPanel infoPanel;
        [SerializeField]
        MapBase map;
		public LevelData levelData;
        public CityData cityData;
        public ReportsGenerator reportGenerator;
        [SerializeField]
        public Canvas dutyUI;
        public TopPanel topPanel;
        public ManagmentManager managementUI;
        public NewCallInd newCallButton;
        public RectTransform newReportPanel;
		[SerializeField]
		public Button finishDeployment;
		[SerializeField]
		public DutySummary dutySummary;
		/// <summary>
		/// Toggled by Space in showAll and reapplied to units, pins and localization followers when
		/// a loader coroutine finishes.
		/// </summary>
		public bool allDisplayed = true;
		[SerializeField]
		private float timeSpeed = 1;
        /// <summary>
        /// Speed restored by newCallFailed; this class only reads it.
        /// </summary>
        internal float lastTimeSpeed = 1;
		/// <summary>
		/// While true, SetTimeSpeedMx ignores every call. QuitDuty sets it and UnPauseGame clears
		/// it.
		/// </summary>
		private bool gamePaused;

        #region ScenarioEvent

        /// <summary>
        /// Shows the please-wait loader, yields one frame so it can draw, and runs the wrapped
        /// coroutine to its end before hiding the loader, the mobile loader and the popup.
        /// </summary>
        IEnumerator loaderBeforeCoroutine(IEnumerator coroutine) {
            TipManager.instance.displayLoaderWithTip(LEManager.Get("popup.loader.please_wait"), false, true);
            yield return null;
            yield return coroutine;
            TipManager.instance.loader.SetActive(false);
            TipManager.instance.loaderMobile.SetActive(false);
            PopUpManager.instance.popUp.SetActive(false);
            // Units and infrastructure pins spawned before or during the wrapped work take the
            // current Space-key visibility here.
            foreach (PoliceBase pb in policeList) {
                pb.GetComponent<PoliceVisual>().showStatus(allDisplayed);
            }
            foreach (ObjectBase ob in infastructureList) {
                ob.pin.gameObject.SetActive(allDisplayed);
            }
            LocalizationFollowComponent.instance.changeVisibilityStatus(allDisplayed);
        }
        public bool IsGamePaused() { return gamePaused; }

		public IEnumerator startDeploymentCtn() {
			// Waits frame by frame as long as the scenario event is a cloud event whose
			// atmosphereVarious and clouds are both non-null.
			while (levelData.scenarioEvent != null && levelData.scenarioEvent is ScenarioCloudEvent && (levelData.scenarioEvent as ScenarioCloudEvent).atmosphereVarious != null && (levelData.scenarioEvent as ScenarioCloudEvent).clouds != null)
				yield return null;
			bool stillLoading = true;
			// The light is looked up by name under the camera; when it is present it turns 8.75
			// degrees per second while the loop runs.
			Transform rotatingLight = CameraWork.instance.transform.Find("lightMGrot");
            // getFakeProgBar clears stillLoading through ref. The loop ends only when that has
            // happened and deployment mode is on.
            while (stillLoading || !deploymentMode) {
				yield return null;
				if(rotatingLight!=null)
					rotatingLight.Rotate(Vector3.up * Time.deltaTime * 8.75f, Space.Self);
				if (levelData.scenarioEvent != null)
					StartCoroutine(levelData.scenarioEvent.closingWarning());
				new LoadingProg().getFakeProgBar(ref stillLoading);
				yield return null;
			}
		}

        /// <summary>
        /// Rolls a 17% chance. On success it chooses uniformly among the possible events that have
        /// no entry in eventsLog and returns a new log for it at duty number 0. Otherwise it
        /// returns null. With three possible events of which one is already logged, each of the
        /// other two comes up with an 8.5% chance per call.
        /// </summary>
        internal EventLog getEventChance() {
            float eventChance = 0.17f;
            if (eventChance > UnityEngine.Random.value)
            {
                List<string> allBuyedEvents = levelData.getPossibleEvents();
                List<string> availableEvents = new List<string>();
                for (int i = 0; i < allBuyedEvents.Count; ++i)
                {
                    // An event that already has a log entry is never rolled again, so each event
                    // can run at most once per save.
                    if (!levelData.eventsLog.Exists(x => x.id == allBuyedEvents[i]))
                    {
                        availableEvents.Add(allBuyedEvents[i]);
                    }
                }
                if (availableEvents.Count > 0)
                {
                    return new EventLog(availableEvents[UnityEngine.Random.Range(0, availableEvents.Count)], 0);
                }
            }
            return null;
        }

        /// <summary>
        /// The duty's scenario event: the one under way until its last duty is past, else one
        /// rolled by getEventChance and logged. It runs when its log stands on one of its duties
        /// and its add-on is still bought and used; its deploy part is placed now.
        /// </summary>
        void setScenarioEvent() {
            EventLog current = levelData.eventsLog.Find(x => x.id == levelData.scenarioEventid);
            // The running event is kept until its dutyNo passes the last entry of its duties. With
            // duties {1, 2} and dutyNo 3 it counts as finished, and a new one is rolled.
            if (current == null || ScenarioEvent.getEventByID(current.id).duties.Last() < current.dutyNo) {
                current = getEventChance();
                if (current != null) {
                    levelData.eventsLog.Add(current);
                    levelData.scenarioEventid = current.id;
                }
            }
            ScenarioEvent scenarioEvent = current == null ? null : ScenarioEvent.getEventByID(current.id);
            // A freshly rolled event starts at dutyNo 0, so it takes effect this duty only if its
            // duties include 0. Otherwise it waits while endDutyCtn advances dutyNo: with duties
            // {1, 2} it runs on the next two deployments and is then replaced.
            if (scenarioEvent != null && scenarioEvent.duties.Contains(current.dutyNo) && levelData.getPossibleEvents().Contains(current.id)) {
                levelData.scenarioEvent = scenarioEvent;
                scenarioEvent.generateOnDeploy();
            }
        }

        #endregion ScenarioEvent

		/// <summary>
		/// A unit counts as operative when its behaviour state name is anything other than "OFF".
		/// An empty policeList gives false, which makes checkIfEndDuty end the duty.
		/// </summary>
		bool anyTeamOperative () {
			foreach (var p in policeList) {
				if (p.behaviour.getStateName() != "OFF")
					return true;
			}
			return false;
		}		

		/// <summary>
		/// Settles a finished duty in stages, yielding between them so the work spreads over
		/// several frames while the loader from endDuty is shown.
		/// </summary>
		public IEnumerator endDutyCtn() {
			TutorialManager.instance.notifyAction(TutorialManager.TUTORIALACTION.ENDDUTY);
			RadioControllerNew.instance.mute();
			MenuAudio.instance.fadein();
			// A negative reputation yields no award, because both terms are clamped at zero before
			// being truncated to int.
			levelData.statistics.financialAwards += (int)Math.Max(0f, levelData.statistics.reputation * 500f);
			// The second award is divided by (dutiesDone + 10) / 10, so it shrinks as the career
			// goes on. With reputation 20 and dutiesDone 0, the first line gives 10000 and this
			// one gives 20 / 10 * 5000 / 1 = 10000. At dutiesDone 10 the divisor is 2, and this
			// award becomes 5000.
			levelData.statistics.financialAwards += (int)Math.Max(0f, levelData.statistics.reputation / 10f * 5000f / ((levelData.globalStatistics.dutiesDone + 10) / 10));
			EventLog currentEvent = levelData.eventsLog.Find(x => x.id == levelData.scenarioEventid);
			// The event's duty counter advances only while it is still inside its duty range and
			// no tutorial has begun; setScenarioEvent reads it at the next deployment.
			if (currentEvent != null && ScenarioEvent.getEventByID(currentEvent.id).duties.Last() >= currentEvent.dutyNo && !TutorialManager.instance.tutorialBegan)
				currentEvent.dutyNo++;
			// Duty totals are folded into the career totals here. dutiesDone is incremented before
			// checkIfSuccess or updateShopsInSingleMode compare it with endCityAfterDuties.
			levelData.globalStatistics.dutiesDone++;
			if (LevelData.careerMode == CareerModes.SINGLECITY)
				levelData.globalStatistics.dutiesOneCityMode++;
			levelData.globalStatistics.criminalsCatched += levelData.statistics.criminalsCatched;
			levelData.globalStatistics.injuriedInHospital += levelData.statistics.injuriedInHospital;
			levelData.globalStatistics.reportsDoneTotal += levelData.statistics.reportsDoneTotal;
			levelData.globalStatistics.ticketsGivenTotal += levelData.statistics.ticketsGivenTotal;
			levelData.globalStatistics.unresolvedReports += levelData.statistics.unresolvedReports;
			levelData.globalStatistics.reputation += levelData.statistics.reputation;
			levelData.globalStatistics.death += levelData.statistics.death;
			levelData.globalStatistics.firstAidGiven += levelData.statistics.firstAidGiven;
			levelData.globalStatistics.ticketsGivenTotalValue += levelData.statistics.ticketsGivenTotalValue;
			levelData.globalStatistics.financialAwards += levelData.statistics.financialAwards;
			// Cash moves by salaries, maintenance, base income and the awards just computed.
			levelData.addCash(-levelData.getSalaries());
			levelData.addCash(-levelData.getVehiclesMaintenance());
			levelData.addCash(levelData.baseIncome);
			levelData.addCash(levelData.statistics.financialAwards);
			// getOvertimePay returns the negated salary bill, so an overtime duty charges salaries
			// a second time, or twice more on expert.
			if (levelData.statistics.overtime)
				levelData.addCash(getOvertimePay());
			else if (levelData.difficulty > 2f)
				AchievementManager.instance.unlockAchievement("achiv_overtime");
			levelData.statistics.maxReputationToGet = levelData.statistics.getMaxDutyReputation();
			levelData.globalStatistics.maxReputationToGet += levelData.statistics.maxReputationToGet;
			// The efficiency is logged for analytics only when it is at most 100.
			int efficiency = levelData.statistics.getEfficiency(levelData.statistics.maxReputationToGet);
			if (efficiency <= 100 && GoogleAnalyticsV3.getInstance())
				GoogleAnalyticsV3.getInstance().LogEvent(string.Format("DUTYEFFICIENCY_{0}", LevelData.isCareer ? LevelData.careerMode.ToString() : "FREEGAME"), levelData.cityId, levelData.globalStatistics.dutiesDone.ToString(), efficiency);
			ManagmentManager.instance.setCashButton(levelData.cash);
			// Time is stopped before ClearAll despawns the units and reports.
			SetTimeSpeedMx(0f, false);
			ClearAll();
			levelData.scenarioEvent = null;
			int cityLevel = cityData.getCityLevel();
			// The recruit pool is capped at 7 plus the city level by removing random entries. At
			// level 2 with 12 candidates, 3 are removed.
			int maxRecruitable = 7 + cityLevel;
			int toRemove = levelData.recruitablePoliceman.Count - maxRecruitable;
			while (toRemove > 0) {
				int index = UnityEngine.Random.Range(0, levelData.recruitablePoliceman.Count);
				levelData.recruitablePoliceman.RemoveAt(index);
				toRemove--;
			}
			yield return null;
			// Each loop adds one recruit and subtracts 1, so the count added is the value rounded
			// up. cityLevel / 5 is integer division: below level 5 the factor is 1, giving one or
			// two policemen; from level 5 to 9 it is 2, giving one to three.
			float newPolicemen = (0.5f + UnityEngine.Random.value) * (1 + cityLevel / 5);
			while (newPolicemen > 0f) {
				Debug.LogWarning("adding policeman to recruitable");
				levelData.recruitablePoliceman.Add(new Policeman());
				newPolicemen--;
			}
			// Medics start from 0.25 instead of 0.5, so below level 5 they add one, or two when
			// the random part reaches 0.75 or more.
			float newMedics = (0.25f + UnityEngine.Random.value) * (1 + cityLevel / 5);
			while (newMedics > 0f) {
				Debug.LogWarning("adding medic to recruitable");
				levelData.recruitablePoliceman.Add(new Medic());
				newMedics--;
			}
			float newFiremen = (0.5f + UnityEngine.Random.value) * (1 + cityLevel / 5);
			while (newFiremen > 0f) {
				Debug.LogWarning("adding fireman to recruitable");
				levelData.recruitablePoliceman.Add(new Fireman());
				newFiremen--;
			}
			yield return null;
			// Members whose health is within hpRecoveryPerDuty of 100 are healed to full. The rest
			// are moved to injured and logged, unless they already sit among the unassigned. The
			// loop runs over a copy of members, so squad.members may change during it.
			foreach (PoliceSquad squad in levelData.squads) {
				foreach (TeamMember member in squad.members.ToList()) {
					if (member.fighter.healthPoints >= 100 - TeamMember.hpRecoveryPerDuty) {
						member.fighter.healthPoints = 100f;
					} else if (!levelData.unassignedPoliceman.Contains(member)) {
						member.moveToInjured();
						levelData.statistics.addTeamMemberEvent(member, TeamMemberEvent.TeamMemberEventType.INJURED);
					}
				}
			}
			yield return null;
			// Unassigned members recover hpRecoveryPerDuty, capped at 100. If the recovery were
			// 30, a member at 60 would reach 90, while one at 10 would end at 40 and unlock the
			// heart achievement.
			foreach (TeamMember member in levelData.unassignedPoliceman) {
				float hp = member.fighter.healthPoints;
				if (hp < 100f) {
					hp += TeamMember.hpRecoveryPerDuty;
					if (hp > 100f)
						hp = 100f;
					member.fighter.healthPoints = hp;
				}
				if (hp < 50f)
					AchievementManager.instance.unlockAchievement("achiv_heart");
			}
			yield return null;
			// An exception from the achievement calls is logged and swallowed so that the
			// management screen and summary below still appear.
			try {
				checkAchievements();
			} catch (Exception e) {
				Debug.LogWarning("Steam error " + e);
			}
			dutyUI.gameObject.SetActive(false);
			ManagmentManager.instance.gameObject.SetActive(true);
			// This runs before fillScreen, so equipment and vehicles unlocked for a new chapter
			// already show on the management screen.
			updateShopsInSingleMode();
			ManagmentManager.instance.fillScreen(this.levelData);
			ManagmentManager.instance.setCashButton(this.levelData.cash);
			dutySummary.showSummary();
			dutySummary.canCheckConditions = true;
			yield return null;
			// The duty's scenario conversations are cleared only after the summary is shown.
			levelData.scenarioConversations.conversations.Clear();
			yield return null;
		}

        /// <summary>
        /// In single-city mode with a non-negative duty reputation, reaching both the duty count
        /// and the career efficiency moves the game to the next campaign chapter. That chapter's
        /// buyable equipment and vehicles are merged in without duplicates.
        /// </summary>
        private void updateShopsInSingleMode() {
            if (LevelData.careerMode == CareerModes.SINGLECITY) {
                if (levelData.statistics.reputation >= 0f) {

                    int chapterNum = levelData.globalStatistics.chapter;
                    if (chapterNum < PlayerProfileManager.profileInstance.campaign.GetChaptersCount)
                    {
                        if (levelData.globalStatistics.dutiesDone >= levelData.endCityAfterDuties &&
                            levelData.globalStatistics.getEfficiency(levelData.globalStatistics.maxReputationToGet) >=
                            levelData.endConditions.efficiency)
                        {
                            LevelData chapter = PlayerProfileManager.profileInstance.campaign.getChapterByNumber(chapterNum + 1);
                            foreach (string buyableEq in chapter.buyableEquipent)
                            {
                                if (!levelData.buyableEquipent.Contains(buyableEq))
                                {
                                    levelData.buyableEquipent.Add(buyableEq);
                                }
                            }
                            foreach (string buyableV in chapter.buyableVehicle)
                            {
                                if (!levelData.buyableVehicle.Contains(buyableV))
                                {
                                    levelData.buyableVehicle.Add(buyableV);
                                }
                            }
                            // The next chapter begins: the game as it stands is its checkpoint.
                            levelData.globalStatistics.chapter++;
                            levelData.SaveXML();
                            File.Copy(PlayerProfileManager.oneCityLastSave(levelData.cityId), PlayerProfileManager.oneCityCheckpoint(levelData.cityId), true);
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Returns a negative amount equal to the salary bill, doubled on expert. With salaries of
		/// 3000 it gives -3000, or -6000 on expert.
		/// </summary>
		public int getOvertimePay() {
			int overtimePay = -levelData.getSalaries();
			if (IsExpertDifficulty)
				overtimePay *= 2;
			return overtimePay;
		}

		/// <summary>
		/// Each career mode has its own win rule. In single city mode, falling short of efficiency
		/// after the last duty offers a checkpoint or the menu, and both delete the city's last
		/// save, if there is one.
		/// </summary>
		internal void checkIfSuccess(Action onEnd) {
			if (LevelData.careerMode == CareerModes.CHAPTER)
			{
				// Chapter mode ends on duty count alone.
				if (levelData.globalStatistics.dutiesDone >= levelData.endCityAfterDuties)
					onEnd();
			}
			else if (LevelData.careerMode == CareerModes.DAILYROUTINE)
			{
				// Daily routine ends when the end conditions' reputation check passes.
				if (this.levelData.endConditions.checkReputation())
					onEnd();
			}
			else if (LevelData.careerMode == CareerModes.SINGLECITY)
			{
				if (levelData.globalStatistics.dutiesDone >= levelData.endCityAfterDuties)
				{
					// Single-city mode compares the career efficiency, computed from the summed
					// maximum reputations, with the required efficiency.
					int efficiency = levelData.globalStatistics.getEfficiency(levelData.globalStatistics.maxReputationToGet);
					if (efficiency >= this.levelData.endConditions.efficiency)
						onEnd();
					else
						PopUpManager.instance.displayPopUp(LEManager.Get("popup.message.failedCity"), LoadCheckpoint, this.LoadToMenu);
				}
			}
		}

		/// <summary>
		/// The city's last save is deleted, if there is one.
		/// </summary>
		private static void deleteLastSave() {
			string lastSave = PlayerProfileManager.oneCityLastSave(Preferences.cityID);
			if (File.Exists(lastSave))
				File.Delete(lastSave);
		}

		/// <summary>
		/// The last save is deleted before the menu loads, so a failed city is not resumed from it.
		/// </summary>
		private void LoadToMenu() {
			deleteLastSave();
			StartCoroutine(menuCoroutine());
		}

        /// <summary>
        /// Deletes the last save, then replays the current chapter's animation; the chapter number
        /// is the one saved at the last checkpoint.
        /// </summary>
        private void LoadCheckpoint() {
			deleteLastSave();
			CreditsManager.instance.LoadChapterAnimation(levelData.globalStatistics.chapter, true);
		}

        /// <summary>
        /// A negative reputation for this duty fails the city: the popup offers a reload of the
        /// level or the menu, and true tells the caller that failure was shown.
        /// </summary>
        internal bool checkIfFailure() {
            if (levelData.statistics.reputation < 0f) {
                PopUpManager.instance.displayPopUp(LEManager.Get("popup.message.failedCity"), () => { StartCoroutine(TipManager.instance.levelLoadCoroutine()); }, () => { StartCoroutine(menuCoroutine()); });
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets a flag for the menu scene and then loads it.
        /// </summary>
        internal void showUnlockedCity() {
            ScenarioManager.canShowUnlockedCity = true;
            StartCoroutine(menuCoroutine());
        }

        internal void showExtensions() {
            ScenarioManager.canShowExtensions = true;
            StartCoroutine(menuCoroutine());
        }

        /// <summary>
        /// Feeds duty and report counters to the achievement system and keeps the succeedDutyInRow
        /// streak in levelData.
        /// </summary>
        private void checkAchievements() {
            AchievementManager.instance.setAchievementStat("stat_dutiesDone", 1, "achiv_meritorius");
            bool anyBadReport = false;
            foreach (ReportInstance ri in levelData.statistics.removedReports) {
                if (ri.finalOpinion <= -3f) {
                    anyBadReport = true;
                    break;
                }
            }
            // A duty extends the streak only when no removed report ended with an opinion of -3 or
            // less and the career death total is zero. Because that total never falls, one death
            // ends the streak for good.
            if (!anyBadReport && levelData.globalStatistics.death == 0) {
                levelData.succeedDutyInRow += 1;
                // The exact comparison unlocks the achievement once, on the third duty in a row;
                // later duties in the streak skip it.
                if (levelData.succeedDutyInRow == 3) {
                    AchievementManager.instance.unlockAchievement("achiv_valor");
                }
            } else {
                levelData.succeedDutyInRow = 0;
            }

            if (levelData.statistics.reputation >= 100f) {
                AchievementManager.instance.unlockAchievement("achiv_community");
            }

            // Only resolved reports count: fires and roadworks raise their stats. A resolved
            // report whose criminals did not escape and whose scene holds an EventDead with
            // whatWasIt set unlocks the sacrifice achievement.
            foreach (ReportInstance ri in levelData.statistics.removedReports) {
                if (ri.wayResolved == ReportInstance.ResolveType.RESOLVED) {
                    if (ri.ofType.type == "fire") {
                        AchievementManager.instance.setAchievementStat("stat_fireworksDone", 1, "achiv_fires");
                    }
                    else if (ri.ofType.type == "road") {
                        AchievementManager.instance.setAchievementStat("stat_roadworksDone", 1, "achiv_driving");
                    }
                    if (!ri.eventScene.criminalsEscaped) {
                        foreach (var el in ri.eventScene.getElements().Values) {
                            if (el is EventDead && (el as EventDead).whatWasIt != null) {
                                AchievementManager.instance.unlockAchievement("achiv_sacrefice");
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Tears down the duty's world objects. Police are unsubscribed from gameEvents before
        /// being despawned, the map's path and other nodes are emptied, and the tabs and lists are
        /// reset. infastructureList is left as it is.
        /// </summary>
        private void ClearAll() {
            foreach (PoliceBase pb in policeList) {
                pb.GetComponent<PoliceBehaviourComponent>().UnSubscribeFromEvents(gameEvents);
                pb.GetComponent<PoliceVisual>().UnSubscribeFromEvents(gameEvents);
                PrefabsDatabase.instance.Despawn(pb.gameObject);
            }
            foreach (Transform child in map.OtherNode) {
                Destroy(child.gameObject);
            }
            foreach (Transform child in map.PathsNode) {
                Destroy(child.gameObject);
            }
            foreach (ReportBase rb in reportList) {
                PrefabsDatabase.instance.Despawn(rb.gameObject);
            }
            UnitsTab.instance.clearReinforcements();
            UnitsTab.instance.tabController.clearAll();
            ReportsTab.instance.tabController.clearAll();
            policeList.Clear();
            reportList.Clear();
            queuedReportsList.Clear();
            newCallButton.hideIndicator();
            hideDisplayed();
            TutorialManager.instance.tutorialBegan = false;
            if (TutorialManager.instance.gameObject.activeSelf) {
                TutorialManager.instance.gameObject.SetActive(false);
            }
        }

        #region Scene Starts
        /// <summary>
        /// The game opens on the management screen with the duty UI hidden, and the
        /// ReportsGenerator is created once here for all later duties.
        /// </summary>
        private void Start() {
            
            if (GoogleAnalyticsV3.getInstance()) GoogleAnalyticsV3.getInstance().LogEvent("GAME", "STARTED", Preferences.cityID, 0);

            dutyUI.gameObject.SetActive(false);
            managementUI.gameObject.SetActive(true);
            managementUI.fillScreen(levelData);
            managementUI.setCashButton(levelData.cash);
            reportGenerator = new ReportsGenerator();
            if (Preferences.showTutorial) {
                TutorialManager.instance.startTutorial();
            }
        }

		/// <summary>
		/// Loads the conversation by id from the scenario conversations and hands it to the
		/// new-call indicator; forcereload is passed straight through.
		/// </summary>
		internal void startCall(string conversationId, bool forcereload = false) {
			newCallButton.newCall(levelData.scenarioConversations.loadConversationByID(conversationId, null, forcereload));
		}

        /// <summary>
        /// Spawns an interactive unit at its default location for each squad that passes the checks
        /// below; reinforcements are not spawned here.
        /// </summary>
        private void setForLevelData(LevelData level) {
            foreach (PoliceSquad squad in level.squads) {
                // During a blizzard, squads whose first vehicle has speedModif 0 are not placed.
                // Nor is a squad with no members, as when all were injured in a duty.
                if ((squad.vehicles[0].ofType.speedModif == 0 && ScenarioEvent.isBlizzard()) || squad.members.Count == 0) {
                    continue;
                }
                CreatePoliceBase(squad, true, false);
            }            
        }

        /// <summary>
        /// Makes the report the highlighted search, turns on its search-area images and follows it.
        /// </summary>
        internal void selectSearch(ReportBase reportBase) {
            this.activeSearchRep = reportBase;
            this.changeActiveSearchState(true);
            reportBase.showAndFollow();
        }

        #endregion Scene Starts
        #region Create Objects
        /// <summary>
        /// Spawns a map object for each infrastructure entry in levelData.
        /// </summary>
        public void createObjects() {
            foreach (InfrastructureInst obj in levelData.infrastructure) {
                createInfrastructureBase(obj);
            }
        }
        #endregion Create Objects
        #region Base Income and dutyStartup
        /// <summary>
        /// A projection of the duty's net cash: awards and ticket value plus base income, minus
        /// salaries and vehicle maintenance.
        /// </summary>
        internal int getBaseIncome() {
            return levelData.statistics.financialAwards + levelData.statistics.ticketsGivenTotalValue + levelData.baseIncome - levelData.getSalaries() - levelData.getVehiclesMaintenance();
        }

        /// <summary>
        /// The statistics are replaced before setScenarioEvent and squad spawning so that both work
        /// on a fresh duty. deploymentMode is set before the loader starts, because
        /// startDeploymentCtn loops until it is true and the fake progress bar has finished.
        /// </summary>
        public void startDeployment() {
            if (InAppPurchaseComponent.instance)
                InAppPurchaseComponent.instance.InitializePurchasing();
            map.gameObject.SetActive(true);
            managementUI.gameObject.SetActive(false);
            managementUI.getInfra = null;
            managementUI.GetComponentInChildren<AssignmentManager>(true).gameObject.SetActive(false);
            levelData.statistics = new LevelStatistics();
            setScenarioEvent();
            setForLevelData(levelData);
            deploymentMode = true;
            dutyUI.gameObject.SetActive(true);
            finishDeployment.gameObject.SetActive(true);
            StartCoroutine(loaderBeforeCoroutine(startDeploymentCtn()));
        }

        /// <summary>
        /// dutyMode is cleared first so that Update stops its duty branch and cannot call endDuty
        /// again while the settlement coroutine runs.
        /// </summary>
        public void endDuty() {
			ScenarioEventBehaviour.instance.resetMusic();
            dutyMode = false;
            StartCoroutine(loaderBeforeCoroutine(endDutyCtn()));
        }

        /// <summary>
        /// Does nothing while the tutorial forbids starting. When calls are not being answered,
        /// timeToNextCall is pushed to 1000 instead of preparing the scenario conversations.
        /// </summary>
        public void startDuty() {
            if (!TutorialManager.instance.canStartDuty()) {
                return;
            }
            TutorialManager.instance.notifyAction(TutorialManager.TUTORIALACTION.STARTDUTY);
            topPanel.clear();
            if (levelData.scenarioEvent != null)
                levelData.scenarioEvent.loadEventConversations();
            unlocalizedCalls = new List<Conversation>();
            reportGenerator.setPopularities();
			if (levelData.answerCalls)
				levelData.scenarioConversations.prepare();
			else
				levelData.scenarioConversations.timeToNextCall = 1000;
            SetTimeSpeedMx(1, false);
            finishDeployment.gameObject.SetActive(false);
            MenuAudio.instance.fadeout();
			RadioControllerNew.instance.play();
            deploymentMode = false;
            dutyMode = true;
            ManagmentManager.instance.clearScreen();
            finishDeployment.gameObject.GetComponent<Animator>().Play("Pressed");
            // Records each squad's deployed position as latitude and longitude, taken from the
            // first unit in policeList with the same squadNo; squads without a spawned unit keep
            // their old value.
            for(int i=0; i<levelData.squads.Count; ++i)
            {
                for(int j=0; j<policeList.Count; ++j)
                {
                    if (levelData.squads[i].squadNo == policeList[j].squad.squadNo)
                    {
                        levelData.squads[i].assignedToPlace = VectToLatLon(policeList[j].transform.localPosition.x, policeList[j].transform.localPosition.y);
                        break;
                    }
                }
            }
             if (TutorialManager.instance.canStartSearchTutorial()) {
                 TutorialManager.instance.startSearchTutorial();
             }
        }
        #endregion Base Income and dutyStartup

        #region returning unit
        /// <summary>
        /// Only during a duty: the unit drives to the spawn point nearest its position and is
        /// removed on arrival.
        /// </summary>
        public void takeBackReinforcement(PoliceBase p) {
            if (dutyMode)
            {
                NearestPoint np = new NearestPoint(VectToLatLon(p.transform.position.x, p.transform.position.y), "spawnpoint");
                Vector3 vect = latLonToVect(np.lat, np.lon);
                p.behaviour.stateOnway.setActive();
                p.Follower.GoTo(vect, () => { removeReinforcement(p); });
            }
        }

        /// <summary>
        /// Removing a unit can leave none operative, so checkIfEndDuty runs right after it.
        /// </summary>
        public void removeReinforcement(PoliceBase p) {
            policeList.Remove(p);
            p.behaviour.stateOff.setActive();
            p.gameObject.SetActive(false);
            checkIfEndDuty();
        }
        #endregion

        private void Update() {
			if (dutyMode) {
                // Game time, not real time, drives the countdown, so a speed of 0 freezes it.
                timeLeft -= getGameTimeDelta();
                if (timeLeft <= 0f) {
                    timeLeft = 0f;
					// When time runs out, the duty ends only with no reports left and no
					// conversation or tutorial rolling. On difficulty above 2 it instead goes into
					// overtime, which endDutyCtn pays for.
					if (reportList.Count == 0 && !isRollingConversation() && !TutorialManager.instance.isRolling())
						endDuty();
					else if(levelData.difficulty > 2f && !levelData.statistics.overtime)
					{
                        levelData.statistics.overtime = true;
					}
                }
				// New calls are checked only while time remains; on difficulty 3 and above they
				// stop in the last 30 seconds.
				if (!TutorialManager.instance.isRolling() && timeLeft > 0f && (levelData.difficulty < 3f || 
					(levelData.difficulty > 2f && timeLeft > 30f)))
                    levelData.scenarioConversations.checkConversation();

                // Iterating a copy keeps the loop intact if reportList changes while a report or
                // its scene is advanced.
                List<ReportBase> reportsCopy = new List<ReportBase>(reportList);
                foreach (var r in reportsCopy) {
                    r.reportInstance.eventScene.iterate(getGameTimeDelta());
                    r.reportInstance.iterate(getGameTimeDelta());
                }
                List<Conversation> localizationList = new List<Conversation>(unlocalizedCalls);
                foreach (Conversation c in localizationList)
                {
                    c.iterate();
				}
				// A new random report is placed with randSafeLocation(20, 5) only while time
				// remains and no tutorial is rolling.
				if (!TutorialManager.instance.isRolling() && reportGenerator.checkForNewReport() && timeLeft > 0f ) {
                    TutorialManager.instance.notifyAction(TutorialManager.TUTORIALACTION.NEWREPORT);
                    ReportInstance newestReport = reportGenerator.getNewRandomReport();
					newestReport.randSafeLocation(20, 5);
                    addReport(newestReport);
                }
				levelData.checkScenarioEvent();                

                // Escape first closes an open report when no conversation is rolling, then clears
                // the selection, and only then offers to quit if the game is not paused.
                if (Input.GetKeyDown(KeyCode.Escape)) {
                    if (DisplayedReport != null && !DisplayedReport.isRollingConversation())
                    {
                        hideDisplayed();
                    }
                    else if (SelectedPoliceTeam != null)
                    {
                        gameEvents.RaiseOnPoliceSelect(null);
					}
					else if (!gamePaused)
					{
						QuitDuty();
					}
                }                    
                if (Input.GetKeyDown(KeyCode.Space))
                {
                    showAll();
                }
                if (Input.GetKeyDown(KeyCode.Tab))
                {
                    selectNextUnit();
                }
                // P stops time, except during a conversation or on expert difficulty.
                if (Input.GetKeyDown(KeyCode.P) && !isRollingConversation() && !IsExpertDifficulty)
                    SetTimeSpeedMx(0f);
                if (Input.GetKeyDown(KeyCode.Z))
                {
                    changeTimeReqestDelta(-1);
                }
                else if (Input.GetKeyDown(KeyCode.X))
                {
                    changeTimeReqestDelta(1);
                }
			}
			else if (Input.GetKeyDown(KeyCode.Escape)) {
                if (dutySummary.gameObject.activeSelf) {
                    dutySummary.hideSummary();
                } else {
                    QuitManagement();
                }
			}
		}

        /// <summary>
        /// Moves the selection to the unit after the selected one, wrapping to 0. If that unit is
        /// not interactive, it jumps to just after the last non-interactive unit. With [A, B, C]
        /// where B is non-interactive and A selected, the next index is 1, which is B, so it jumps
        /// to 2, C. Nothing happens when no unit is selected.
        /// </summary>
        private void selectNextUnit() {
            for(int i = 0; i < policeList.Count; ++i) {
                if(policeList[i] == SelectedPoliceTeam) {
                    int newSelectedUnit = i + 1;
                    if(newSelectedUnit >= policeList.Count) {
                        newSelectedUnit = 0;
                    }
                    if (!policeList[newSelectedUnit].transform.GetChild(0).GetComponentInChildren<TouchScript.Gestures.PressGesture>().enabled) {
                        newSelectedUnit = policeList.FindLastIndex(x => (!x.transform.GetChild(0).GetComponentInChildren<TouchScript.Gestures.PressGesture>().enabled))+1;
                        if (newSelectedUnit >= policeList.Count) {
                            newSelectedUnit = 0;
                        }
                    }
                    gameEvents.RaiseOnPoliceSelect(policeList[newSelectedUnit]);
                    break;
                }
            }
        }

        public void hideDisplayed() {
            if (DisplayedReport != null) {
                DisplayedReport.hideReportWindow();
                DisplayedReport = null;
            }
        }

        /// <summary>
        /// Refreshes the button only when the report was actually queued.
        /// </summary>
        internal void removeFromQueue(ReportInstance reportInstance) {
            if (queuedReportsList.Contains(reportInstance)) {
                queuedReportsList.Remove(reportInstance);
                setReportsButton();
            }
        }

        /// <summary>
        /// Builds a report of the given id, places it with randSafeLocation(20, 5) and queues it
        /// like a random report.
        /// </summary>
        public ReportInstance addReportByID(string id) {
            ReportInstance newestReport = reportGenerator.newReportByID(id);
            newestReport.randSafeLocation(20, 5);
            addReport(newestReport);
            return newestReport;
        }

        /// <summary>
        /// A search-type report is replaced by the base that reportGenerator.createSearch returns,
        /// and the queued instance is the one that base carries.
        /// </summary>
        public ReportBase addReport(ReportInstance ri) {
            ReportBase rb = createReportBase(ri);
            if (ri.ofType.type == "search") {
                rb = reportGenerator.createSearch(ri);
                ri = rb.reportInstance;
            }
            rb.GetComponent<ReportVisual>().blink();
            queuedReportsList.Add(ri);
            setReportsButton();
            Debug.Log("New Report! " + ri.ofType.name + " ");
            return rb;
        }

        /// <summary>
        /// Flips allDisplayed and applies it to unit status displays and infrastructure pins.
        /// </summary>
        public void showAll() {
			this.allDisplayed = !allDisplayed;
            foreach (PoliceBase pb in policeList) {
                pb.GetComponent<PoliceVisual>().showStatus(allDisplayed);
            }
            foreach (ObjectBase ob in infastructureList) {
                ob.pin.gameObject.SetActive(allDisplayed);
            }
        }

        protected override void InitializeSingleton() {
            Debug.Log("GameManager InitializeSingleton");
            SubscribeToEvents(gameEvents);
        }

        /// <summary>
        /// Loads a scene by name with the legacy Application.LoadLevel call.
        /// </summary>
        public void StartGameOnMap(string mapName) {
            Application.LoadLevel(mapName);
        }

        #region Enforcment Car Functions
        #region Duty Control

        /// <summary>
        /// With no unit operative, every remaining report fails with its ignore opinion as
        /// NOREACTION, and the duty ends. The list is copied because failing a report changes
        /// reportList.
        /// </summary>
        public void checkIfEndDuty() {
            if (!anyTeamOperative()) {
                foreach (ReportBase rep in reportList.ToList()) {
                    rep.reportInstance.finalOpinion = rep.reportInstance.getIgnoreOpinion();
                    rep.reportInstance.wayResolved = ReportInstance.ResolveType.NOREACTION;
                    rep.failReport();
                }
                endDuty();
            }            
        }
        #endregion Duty Control
        #region Hud Functions

		/// <summary>
		/// Shows the loader and yields a frame so it draws; isCareer is cleared before the Menu
		/// scene loads.
		/// </summary>
		public IEnumerator menuCoroutine() {			
			TipManager.instance.displayLoaderWithTip(LEManager.Get("popup.loader.loading_menu"), true, true);
			yield return null;
			LevelData.isCareer = false;
			SceneManager.LoadScene("Menu");
		}

        public void QuitDuty() {

			// During a conversation the speed to restore is 0.2, not the current speed. Time is
			// stopped before gamePaused is set, since SetTimeSpeedMx ignores calls once the game
			// is paused.
			float gameSpeed = isRollingConversation() ? 0.2f : timeSpeed;
			this.SetTimeSpeedMx(0f, isRollingConversation());
			gamePaused = true;			
            if (TutorialManager.instance.state == TutorialManager.TUTORIAL_PHASE.OFF) {
                PopUpManager.instance.displayPopUp(LEManager.Get("popup.message.quitDuty"), () => { StartCoroutine(menuCoroutine()); }, () => { UnPauseGame(gameSpeed); });
            } else {
                string message;
                if (TutorialManager.instance.searchTutorialEnabled) {
                    // In the search tutorial only the text up to the first question mark is shown,
                    // with the mark added back.
                    message = LEManager.Get("tutorial.SURESKIP").Split('?')[0] + "?";
                } else {
                    message = LEManager.Get("tutorial.SURESKIP");
                }
                PopUpManager.instance.displayPopUp(message, () => { TurnOffTutorial(gameSpeed); }, () => { UnPauseGame(gameSpeed); });
            }

        }

        /// <summary>
        /// gamePaused is cleared first; otherwise SetTimeSpeedMx would ignore the restore.
        /// </summary>
        private void UnPauseGame(float gameSpeed) {
            gamePaused = false;
            this.SetTimeSpeedMx(gameSpeed, isRollingConversation());
        }

		private void TurnOffTutorial(float gameSpeed) {
            UnPauseGame(gameSpeed);
			TutorialManager.instance.turnOffTutorial();
		}

		/// <summary>
		/// Outside the tutorial, confirming saves and returns to the menu; during it, confirming
		/// only turns the tutorial off.
		/// </summary>
		internal void QuitManagement() {
			if (TutorialManager.instance.state == TutorialManager.TUTORIAL_PHASE.OFF)
				PopUpManager.instance.displayPopUp(LEManager.Get("popup.message.quitToMenu"), () => { goToMenu(true); }, null);
			else
				PopUpManager.instance.displayPopUp(LEManager.Get("tutorial.SURESKIP"), TutorialManager.instance.turnOffTutorial, null);
		}

        public void goToMenu(bool save) {
			if (save)
                levelData.SaveXML();
            StartCoroutine(menuCoroutine());
		}


        #endregion Hud Functions
        #region timeControll
        /// <summary>
        /// Frame time scaled by the speed multiplier: a deltaTime of 0.02 at speed 2 gives 0.04.
        /// </summary>
        public float getGameTimeDelta() {
            return Time.deltaTime * getTimeMultiplexer();
        }

        public float getTimeMultiplexer() {
            return timeSpeed;
        }

        /// <summary>
        /// Steps one rung along 0, 0.2, 1, 2, 4 through the clock, which calls back into
        /// changeTimeRequest. Comparisons are exact, so a speed off the ladder does not move. On
        /// expert, stepping down stops at 0.2.
        /// </summary>
        private void changeTimeReqestDelta(int dir) {
            if (dir > 0) {
                if (getTimeMultiplexer() == 0f) {
                    topPanel.clock.changeTimeRequest(0.2f);
                }
                else if (getTimeMultiplexer() == 0.2f) {
                    topPanel.clock.changeTimeRequest(1f);
                }
                else if (getTimeMultiplexer() == 1f) {
                    topPanel.clock.changeTimeRequest(2.0f);
                }
                else if (getTimeMultiplexer() == 2f) {
                    topPanel.clock.changeTimeRequest(4f);
                }
            } else {
                if (getTimeMultiplexer() == 4f) {
                    topPanel.clock.changeTimeRequest(2f);
                }
                else if (getTimeMultiplexer() == 0.2f && !IsExpertDifficulty) {
                    topPanel.clock.changeTimeRequest(0f);
                }
                else if (getTimeMultiplexer() == 1f) {
                    topPanel.clock.changeTimeRequest(0.2f);
                }
                else if (getTimeMultiplexer() == 2f) {
                    topPanel.clock.changeTimeRequest(1f);
                }
            }
        }

        /// <summary>
        /// True only when the difficulty equals the expert factor exactly.
        /// </summary>
        public bool IsExpertDifficulty {
            get { return levelData.difficulty == Preferences.expertDifficultyFactor; }
        }

		/// <summary>
		/// Adds the opinion, which may be negative, to the duty reputation; callers that refresh
		/// later pass false.
		/// </summary>
		internal void addReputation(float finalOpinion, bool updateInfoPanel = true) {
			levelData.statistics.reputation += finalOpinion;
			if (updateInfoPanel)
				infoPanel.UpdateInfoPanel();
		}

        /// <summary>
        /// Ignored outside a duty and while a conversation is rolling.
        /// </summary>
        public void changeTimeRequest(float speed) {
            if (dutyMode) {
                if (!isRollingConversation())
                    SetTimeSpeedMx(speed);
            }
        }

        /// <summary>
        /// While paused neither the speed nor the clock highlight changes.
        /// </summary>
        public void SetTimeSpeedMx(float speed, bool lockbuttons = false) {
			if (!gamePaused)
			{
				timeSpeed = speed;
				topPanel.clock.setSpeedHighlight(speed, lockbuttons);
			}
        }

		/// <summary>
		/// The report leaves the queue even when a rolling conversation blocks it; in that case the
		/// current talk panel is reminded and nothing else changes.
		/// </summary>
		public void showReportPanel(ReportInstance report) {
            TutorialManager.instance.notifyAction(TutorialManager.TUTORIALACTION.NEWREPORTCLICK);
            removeFromQueue(report);
            if (isRollingConversation())
            {
                DisplayedReport.reportWindow.talkDetailsPanel.remind();
                return;
            }
            hideDisplayed();
            DisplayedReport = report;
            DisplayedReport.showReportWindow();            
			if (DisplayedReport.eventScene.reportBase != null)
				DisplayedReport.eventScene.reportBase.GetComponent<ReportVisual>().blink();
			// Opening a marker report makes its base the highlighted search and switches off any
			// other. Opening a report of another type clears the highlight.
			if (report.ofType.type == "marker") {
				if (DisplayedReport.eventScene.reportBase != activeSearchRep && activeSearchRep)
					changeActiveSearchState(false);
				this.activeSearchRep = DisplayedReport.eventScene.reportBase;
				changeActiveSearchState(true);
            } else {
                if (activeSearchRep) {
                    changeActiveSearchState(false);
                    activeSearchRep = null;
                }
            }
        }

		/// <summary>
		/// activeSearchRep must be set; every image under its search-area panel is shown or hidden.
		/// </summary>
		public void changeActiveSearchState(bool highlighted) {
			foreach (var img in this.activeSearchRep.searchAreaPanel.GetComponentsInChildren<Image>())
				img.enabled = highlighted;
		}


        /// <summary>
        /// The unanswered call's report takes the ignore reaction and is marked NOREACTION, and the
        /// speed returns to lastTimeSpeed.
        /// </summary>
        public void newCallFailed(Conversation c) {
            TutorialManager.instance.notifyAction(TutorialManager.TUTORIALACTION.CALLFAILED);
            Debug.Log("Call Failed to answer...");
            c.reportInstance.ReactionIgnore();
            c.reportInstance.wayResolved = ReportInstance.ResolveType.NOREACTION;
            SetTimeSpeedMx(lastTimeSpeed, false);
        }

        /// <summary>
        /// The button text is the localized label followed by the queue count, for example the
        /// label then 3. An empty queue hides the panel.
        /// </summary>
        public void setReportsButton() {
            string text = LEManager.Get("NewReport.Button.NewReport");
            if (queuedReportsList.Count == 0) {
                newReportPanel.GetComponent<Animator>().Play("Hidden");
            } else {
                newReportPanel.transform.FindChild("Button/Text").GetComponent<Text>().text = text + queuedReportsList.Count;
                newReportPanel.GetComponent<Animator>().Play("NewReportSlidingUp");
                newReportPanel.GetComponent<AudioSource>().Play();
            }
        }

        /// <summary>
        /// Opens the oldest queued report, but only if it already has a map object.
        /// </summary>
        public void newReportGet() {
            if (queuedReportsList.Count == 0) {
                return;
            }
            ReportInstance reportToGet = queuedReportsList[0];
            ReportBase reportBase = reportToGet.eventScene.reportBase;
            if (reportBase) {
                reportBase.showAndFollow();
                showReportPanel(reportToGet);
            }
        }

        /// <summary>
        /// A conversation that may be generated only once is recorded so that it is not offered
        /// again. The report's place is then chosen: the centre for the type's point of interest,
        /// or a random safe location with 35 and 10.
        /// </summary>
        public void newCallAnswered(Conversation conv) {
			if (Singleton<GameContent>.instance.getAllGenerableOnceConversations().Find(item => item == conv.id) != null)
				levelData.scenarioConversations.generatedOnceCalls.Add(conv.id);
            unlocalizedCalls.Add(conv);
            Debug.Log("Call Answered");
            hideDisplayed();
            if (conv.reportInstance.inCentre) {
                conv.reportInstance.getLatLonCentre(conv.reportInstance.ofType.poi);
            } else if (conv.reportInstance.randLocation) {
                conv.reportInstance.randSafeLocation(35, 10);
            }
            showReportPanel(conv.reportInstance);
            newCallButton.hideIndicator();
            TutorialManager.instance.notifyAction(TutorialManager.TUTORIALACTION.ANSWERCALL);
        }
        #endregion Hud Functions
        #region interactions
        /// <summary>
        /// While the reinforcement handler is active on the first right click, a reinforcement is
        /// spawned and the selected unit is then sent to the point. Otherwise the selected unit, if
        /// any, drives there.
        /// </summary>
        public void mapPointSelected(Vector3 point) {
            if (UnitsTab.instance.checkReinforceHandler() && CityImput.rightClickNum == 1) {
                if (UnitsTab.instance.canSendReinforcement(null)) {
                    StartCoroutine(UnitsTab.instance.startSpawnReinforcement(() => { SelectedPoliceTeam.GoToPoint(point); }, true));
                }
            } else if (SelectedPoliceTeam != null) {
                SelectedPoliceTeam.GoToPoint(point);
            }
        }

        #endregion
        #region SubscribeToEvents
        public void SubscribeToEvents(GameEvents events) {
            events.OnPoliceSelect += SelectPolice;
        }

        public void UnSubscribeFromEvents(GameEvents events) {
            events.OnPoliceSelect -= SelectPolice;
        }

        /// <summary>
        /// Ignored while a popup is open. A null police clears the selection, and in the search
        /// tutorial phases the unit is also recorded as the unit to search.
        /// </summary>
        public void SelectPolice(PoliceBase police) {
            if (PopUpManager.instance.popUp.activeSelf ) {
                return;
            }
            SelectedPoliceTeam = police;
            TutorialManager.instance.notifyAction(TutorialManager.TUTORIALACTION.SELECT);
            TutorialManager.instance.notifyAction(TutorialManager.TUTORIALACTION.SELECT_UNIT_TO_SEARCH);
            if (TutorialManager.instance.state == TutorialManager.TUTORIAL_PHASE.SEND_UNIT_TO_SEARCH ||
                TutorialManager.instance.state == TutorialManager.TUTORIAL_PHASE.NOTFOUND ||
                TutorialManager.instance.state == TutorialManager.TUTORIAL_PHASE.CLEAR) {
                TutorialManager.instance.unitToSearch = police;
            }
            if (police) {
                police.selectThis();
            }
        }

        #endregion
        #region Object Creation and removal
        /// <summary>
        /// The first vehicle decides the follower: air, or ground for anything else. Acceleration
        /// is the vehicle's acceleration times (0.5 plus the first member's driving skill), divided
        /// by SPEED_DIVIDOR. An acceleration of 10 with skill 0.5 gives 0.2. Police vehicles get
        /// one seat per criminal slot and medical ones one per injured slot.
        /// </summary>
        public PoliceBase CreatePoliceBase(PoliceSquad ps, bool interactable = true, bool reinforcements = false) {
            GameObject go = PrefabsDatabase.instance.Spawn("PoliceBase");

            if (map) {
                go.transform.SetParent(map.PoliceNode);
            }
            if (ps.vehicles[0].ofType.terrain == "air") {
                go.AddComponent<AirFollower>();
            }else
                go.AddComponent<GroundFollower>();
            InitializeObject(go);
            PoliceBase pb = go.GetComponent<PoliceBase>();
            pb.squad = ps;
            pb.Follower.maxSpeed = ps.getMaxSpeed()/ SPEED_DIVIDOR;
			pb.Follower.acceleration = ps.vehicles[0].ofType.acceleration * (0.5f + ps.members[0].drivingSkill) / SPEED_DIVIDOR;
            ps.uiElement = pb;
            ps.vehicles[0].ofType.iconSpriteBlack = Resources.Load<Sprite>( "Icons/Teams/" + ps.vehicles[0].ofType.icon);
            Image img = pb.GetComponent<PoliceVisual>().icon;
            img.sprite = ps.vehicles[0].ofType.iconSpriteBlack;
            Transform seatsCanvasT = pb.GetComponent<PoliceVisual>().seatsTransform;
			if (ps.vehicles[0].ofType.type == "police")
			{
			    for (int i = 0; i < ps.getMaxCriminals(); ++i)
			    {
			        pb.GetComponent<PoliceVisual>().addSeat(seatsCanvasT, img.color);
			    }
			}
			else if (ps.vehicles[0].ofType.type == "medical")
			{
			    for (int i = 0; i < ps.getMaxInjuried(); ++i)
			    {
			        pb.GetComponent<PoliceVisual>().addSeat(seatsCanvasT, img.color);
			    }
			}
            // Reinforcements keep the position they were spawned at; other units move to their
            // default location.
            if (!reinforcements)
            {
                pb.setDefaultLocation();
            }
            pb.behaviour = pb.GetComponent<PoliceBehaviourComponent>();
            if (pb) {
                policeList.Add(pb);
            }
			// A non-interactive unit gets no unit panel, and its press gesture is disabled;
			// selectNextUnit checks that gesture.
			if (interactable) {
				UnitsTab.instance.tabController.addPanels("UnitPanel", pb);
			} else {
				pb.transform.GetChild(0).GetComponentInChildren<TouchScript.Gestures.PressGesture>().enabled = false;
			}
            ps.reinforcements = reinforcements;
            CameraWork.instance.setObjectScale(pb.transform);
            return pb;
        }

        /// <summary>
        /// Fire vehicles go to a fire station, medical ones to a hospital and all others to a
        /// police point, with police points used when the list for the type is empty. Up to ten
        /// rerolls try to avoid a station with an empty name, so an unnamed one can still be
        /// chosen.
        /// </summary>
        public void assignToRandomStation(PoliceBase police) {
            string poiType = "police";
            if (police.squad.vehicles[0].ofType.type == "fire")
                poiType = "fire_station";
            if (police.squad.vehicles[0].ofType.type == "medical")
                poiType = "hospital";
            List<MapPoint> stations = cityData.POIs[poiType];
            if (stations.Count == 0) {
                stations = cityData.POIs["police"];
            }
            MapPoint stationChosen = stations[UnityEngine.Random.Range(0, stations.Count)];
            for (int i = 0; i < 10 && stationChosen.name == string.Empty; ++i)
            {
                stationChosen = stations[UnityEngine.Random.Range(0, stations.Count)];
            }
            police.transform.localPosition = latLonToVect(stationChosen.lat, stationChosen.lon);
        }

        /// <summary>
        /// The object is placed under the city's transform at its latitude and longitude and given
        /// its type's sprite before its components are initialized.
        /// </summary>
        public ObjectBase createInfrastructureBase(InfrastructureInst obj) {
            GameObject go = PrefabsDatabase.instance.Spawn("ObjectBase");
            go.transform.SetParent(cityData.transform);            
            go.transform.position = latLonToVect(obj.lat, obj.lon);
            go.transform.GetComponentInChildren<SpriteRenderer>().sprite = obj.ofType.getSprite();
            ObjectBase ob = go.GetComponent<ObjectBase>();
            ob.infrastructure = obj;           
            InitializeObject(go);
            infastructureList.Add(ob);
            return ob;
        }

        public void destroyObjectBase(ObjectBase obj) {
            infastructureList.Remove(obj);
            Destroy(obj.gameObject);
        }

        /// <summary>
        /// Returns null when the report already has a map object. Otherwise it builds the scene if
        /// none exists, links the scene to the new base and starts its behaviour. Every report
        /// except the search type gets a panel in the reports tab.
        /// </summary>
        public ReportBase createReportBase(ReportInstance newestReport) {
            if (newestReport.eventScene != null && newestReport.eventScene.reportBase != null) {
                return null;
            }
            GameObject go = PrefabsDatabase.instance.Spawn("ReportBase");
            if (map) {
                go.transform.SetParent(map.ReportNode);
            }
            go.transform.position = latLonToVect(newestReport.lat, newestReport.lon);
            InitializeObject(go);
            go.GetComponent<ReportVisual>().icon.sprite = newestReport.ofType.iconSprite;
            ReportBase rb = go.GetComponent<ReportBase>();
            rb.reportInstance = newestReport;
            if (newestReport.eventScene == null) {
                newestReport.makeScene(rb);
            }
            newestReport.eventScene.reportBase = rb;
            rb.Follower.maxSpeed = newestReport.ofType.maxSpeed / SPEED_DIVIDOR;
            go.GetComponent<GroundFollower>().setAttached();
            rb.startBehaviour();
            if (rb) {
                reportList.Add(rb);
                if (newestReport.ofType.type != "search") { //search report dont have panel yet
                    ReportsTab.instance.tabController.addPanels("ReportPanel", rb);
                }
            }
            CameraWork.instance.setObjectScale(rb.transform);
            return rb;
        }


        /// <summary>
        /// Each IInitializable on the object is initialized before any IEventSubscriber is
        /// subscribed to gameEvents.
        /// </summary>
        void InitializeObject(GameObject baseObject) {
            IInitializable[] initializables = baseObject.GetComponents<IInitializable>();
            foreach (IInitializable init in initializables) {
                init.Initialize();
            }
            IEventSubscriber[] eventSubscribers = baseObject.GetComponents<IEventSubscriber>();
            foreach (IEventSubscriber subc in eventSubscribers) {
                subc.SubscribeToEvents(gameEvents);
            }
        }

        /// <summary>
        /// Counts the report as done, adds its opinion without refreshing the panel, records it
        /// among the removed reports and despawns it. The info panel is refreshed once at the end.
        /// </summary>
        public void CollectReport(ReportBase report, PoliceBase who) {
            TutorialManager.instance.notifyAction(TutorialManager.TUTORIALACTION.REPORTRESOLVED);
            if (report.reportInstance.conversation != null) {
                TutorialManager.instance.notifyAction(TutorialManager.TUTORIALACTION.CONVRESOLVED);
            }
            report.reportInstance.detachAllAsigned("resolved");            
            who.tellOnRadio("resolved",3,true,string.Empty,false);
            if (report == null) {
                return;
            }
            report.reportInstance.removeFromQueue();
            levelData.statistics.reportsDoneTotal++;
            report.reportInstance.wayResolved = ReportInstance.ResolveType.RESOLVED;
            addReputation(report.reportInstance.finalOpinion,false);
            levelData.statistics.removedReports.Add(report.reportInstance);
            DestroyReportBase(report);
            infoPanel.UpdateInfoPanel();
		}

		/// <summary>
		/// When the report is the one on screen, its window is hidden and its window object
		/// despawned along with the base.
		/// </summary>
		public void DestroyReportBase(ReportBase report) {
			if (DisplayedReport == report.reportInstance) {
				hideDisplayed();
				PrefabsDatabase.instance.Despawn(report.reportInstance.reportWindow.gameObject);
			}
			reportList.Remove(report);
			if (report.gameObject) {
                PrefabsDatabase.instance.Despawn(report.gameObject);
			}
            ReportsTab.instance.tabController.removeReport(report);
		}

        /// <summary>
        /// A failed report counts as unresolved, its opinion goes into reputation with a panel
        /// refresh, and its map object is removed if it has one.
        /// </summary>
        public void FailReport(ReportInstance report) {
            report.removeFromQueue();
            levelData.statistics.unresolvedReports++;
            levelData.statistics.removedReports.Add(report);
            addReputation(report.finalOpinion);
            if (report.eventScene.reportBase) {
                DestroyReportBase(report.eventScene.reportBase);
            }
        }

		public Vector3 mapPointToVect(MapPoint mp) {
			return latLonToVect(mp.lat, mp.lon);
		}

		/// <summary>
		/// A linear map from longitude and latitude to local x and y. With xmin 10 and lonFactor
		/// 1000, a longitude of 10.5 gives x = 500. VectToLatLon is its inverse.
		/// </summary>
		public Vector3 latLonToVect(double lat, double lon) {
            return new Vector3((float)((lon - cityData.xmin) * cityData.lonFactor), (float)((lat - cityData.ymin) * cityData.latFactor), 0);
        }

        public Vector2 VectToLatLon(double x, double y) {
            return new Vector2((float)((x / cityData.lonFactor) + cityData.xmin), (float)((y / cityData.latFactor) + cityData.ymin));
        }
        #endregion
        #endregion

        /// <summary>
        /// Counts vehicles of the type across all squads, not squads, so a squad with two such
        /// vehicles adds 2.
        /// </summary>
        public static int getSpecificTeamCount(string type, Squad[] squads) {
            int count = 0;
            foreach (Squad squad in squads) {
                foreach (PoliceVehicleInstance vehicle in squad.vehicles) {
                    if (vehicle.ofType.type == type) {
                        count++;
                    }
                }
            }
            return count;
        }

        public bool isRollingConversation() {
            return DisplayedReport != null && DisplayedReport.isRollingConversation();
        }

        public void fillMemberEvents(TeamMember teamMember, string desc) {
            GameObject go = PrefabsDatabase.instance.Spawn("TeamMemeberSummary");
            go.transform.SetParent(dutySummary.teamMembersParent, false);
            DragableTagPoliceman tag = ManagmentManager.instance.createTeamMemberTag(teamMember);
            tag.transform.SetParent(go.transform.FindChild("teamMemberSlot"));
            tag.transform.localScale = Vector3.one;
            go.transform.FindChild("information").GetComponent<Text>().text = teamMember.appearance.name + "\n" + LEManager.Get(desc);
        }

        /// <summary>
        /// Saves without end conditions get a default set. For three known city ids, the second and
        /// third only when the matching content check passes, hard-coded conversations, call and
        /// report timing, a scenario event log entry and a reputation border are filled in as well.
        /// </summary>
        public void checkIfOldSave() {
            if (levelData.endConditions == null) {
                levelData.endConditions = new ScenarioEndConditions();
                if (levelData.cityId == "158368533") {
                    if (LevelData.careerMode == CareerModes.DAILYROUTINE) {
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("wa3", 0, 3, null));
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("wa1", 1, 2, null));
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("steve", 1, 4, null));
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("wa2", 2, 3, null));
                        levelData.callTimesMin = 25;
                        levelData.callTimesMax = 35;
                        levelData.reportTimesMin = 10;
                        levelData.reportTimesMax = 30;
                    } else if (LevelData.careerMode == CareerModes.CHAPTER) {
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("wa3", 0, 0, null));
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("gen10_3", 0, 1, new List<string> { "wheny", "injured1", "injured2", "carsno", "cars1", "whoi", "whoother" }));
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("gen11_2", 0, 2, new List<string> { "2", "whenm", "whenh", "injured1", "injured2", "finea", "way" }));
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("gen13_2", 0, 3, new List<string> { "faintno", "breathno", "drunkyes", "breathsmell", "breathno"}));
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("gen14", 0, 4, new List<string> { "w1", "w3" }));
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("gen16", 1, 0, new List<string> { "now", "idk", "gta"}));
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("gen20_2", 1, 1, new List<string> { "2b", "garbage", "garage", "burnout", "cause1", "teens" }));
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("wa1", 1, 2, null));
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("gen19", 1, 3, new List<string> { "weeks", "headache", "othersym", "noeat", "burritoeat"}));
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("steve", 1, 4, null));
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("gen20_2", 2, 0, new List<string> { "room", "garage", "2b" }));
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("gen16", 2, 1, new List<string> { "now", "ok", "ok2", "gta", "parking", "hour"}));
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("gen10", 2, 2, new List<string> { "whenm", "whenh", "injured1", "injured2" }));
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("wa2", 2, 3, null));
                        levelData.scenarioConversations.conversationsSpec.Add(new ConversationSpec("gen22", 1, 3, new List<string> { "2", "2b", "side", "mall", "illegal", "blocking", "myspot", "nospace", "privat" }));
                        levelData.callTimesMin = 88;
                        levelData.callTimesMax = 93;
                        levelData.reportTimesMin = 10;
                        levelData.reportTimesMax = 28;
                        levelData.endCityAfterDuties = 4;
                    }
                    levelData.eventsLog.Add(new EventLog("event_wa", 0));
                    levelData.endConditions = new ScenarioEndConditions();
                    levelData.endConditions.reputationBorder = 500f;
                }
                else if (levelData.cityId == "158809705" && General.Singleton<GameContent>.instance.hasDLCELM()) {
                    if (LevelData.careerMode == CareerModes.CHAPTER) {
                        levelData.endCityAfterDuties = 3;
                    }
                    levelData.callTimesMin = 135;
                    levelData.callTimesMax = 170;
                    levelData.reportTimesMin = 20;
                    levelData.reportTimesMax = 30;
                    levelData.eventsLog.Add(new EventLog("event_riot", 0));
                    levelData.endConditions = new ScenarioEndConditions();
                    levelData.endConditions.reputationBorder = 400f;
                }
                else if (levelData.cityId == "campaign_detroit" && General.Singleton<GameContent>.instance.hasDLCSaR()) {
                    if (LevelData.careerMode == CareerModes.CHAPTER) {
                        levelData.endCityAfterDuties = 2;
                    }
                    levelData.callTimesMin = 88;
                    levelData.callTimesMax = 93;
                    levelData.reportTimesMin = 20;
                    levelData.reportTimesMax = 40;
                    levelData.eventsLog.Add(new EventLog("event_bigfire", 0));
                    levelData.endConditions = new ScenarioEndConditions();
                    levelData.endConditions.reputationBorder = 360f;
                }
            }
        }

        /// <summary>
        /// Removes the report's scene and its assigned units, then its map object, without touching
        /// statistics or reputation.
        /// </summary>
        internal void destroyReportWithoutStats(ReportInstance repInst) {
            repInst.eventScene.removeAll();
            repInst.detachAllAsigned("unable");
            if (repInst.eventScene.reportBase)
                DestroyReportBase(repInst.eventScene.reportBase);
        }

        internal void answerCalls(bool answer) {
            levelData.answerCalls = answer;
            Debug.LogWarning("answer calls now: " + answer);
        }

        /// <summary>
        /// Applies the visual type to each report on the map; setAllPoliceVisual does the same for
        /// units.
        /// </summary>
        internal void setAllReportsVisual(VisualUtils.VISUAL_TYPES visualType) {
            for (int i = 0; i < reportList.Count; ++i)
                reportList[i].setVisual(visualType);
        }

        internal void setAllPoliceVisual(VisualUtils.VISUAL_TYPES visualType) {
            for (int i = 0; i < policeList.Count; ++i)
                policeList[i].setVisual(visualType);
        }
    }
}
