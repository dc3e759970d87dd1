using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Call911.Managers;
using Call911.Police;
using Call911.Report;

namespace Call911.GameLogic
{
    /// <summary>
    /// What is going on at a report's site: its elements by name (criminals, injured, fires,
    /// wrecks, ...) and the squads that have arrived, whose members work on the elements they are
    /// best at, or fight.
    /// </summary>
    public class EventScene
    {
        public Dictionary<string, EventElement> elements = new Dictionary<string, EventElement>();
        public ReportInstance reportInstance;
        public ReportBase reportBase;
        public bool criminalsEscaped;
        public int deaths;

        private readonly List<Squad> squads = new List<Squad>();

        public EventScene(ReportInstance reportInstance)
        {
            this.reportInstance = reportInstance;
        }

        /// <summary>
        /// The elements a report of this type starts with: a criminal for police, an injured person
        /// for medical reports, a fire for fires, and a wreck to clear (with an injured driver) on
        /// the road.
        /// </summary>
        public void fillForType(string type)
        {
            if (type == "police")
            {
                addElement("criminal", new Criminal(this) { armed = Random.value < 0.3f });
            }
            else if (type == "medical")
            {
                addElement("injured", new Injuried(this, new PersonDetails { name = "injured" }) { fighter = new Fighter { healthPoints = Random.Range(40f, 90f) }, hpChange = -0.2f });
            }
            else if (type == "fire")
            {
                addElement("fire", new FireJob(this) { work = 20f, workChange = 60f });
            }
            else if (type == "search")
            {
                addElement("missing", new EventElement(this) { name = "missing", code = "SEARCH", timeToResolve = 5f });
            }
            else if (type == "road")
            {
                addElement("wreck", new EventElement(this) { name = "wreck", timeToResolve = 15f });
                addElement("injured", new Injuried(this, new PersonDetails { name = "injured" }) { fighter = new Fighter { healthPoints = 80f }, hpChange = -0.1f });
            }
        }

        public Dictionary<string, EventElement> getElements()
        {
            return elements;
        }

        public void addElement(string name, EventElement element)
        {
            element.scene = this;
            elements[name] = element;
        }

        public void removeElement(EventElement element)
        {
            foreach (string name in elements.Where(pair => pair.Value == element).Select(pair => pair.Key).ToList())
            {
                elements.Remove(name);
            }
        }

        public void removeAll()
        {
            elements.Clear();
        }

        /// <summary>
        /// The squad's members now work here.
        /// </summary>
        public void addSquad(Squad squad)
        {
            if (!squads.Contains(squad))
            {
                squads.Add(squad);
            }
            foreach (TeamMember member in squad.members)
            {
                member.fighter.owner = member;
                member.getBehavior().scene = this;
            }
        }

        public List<Squad> getSquads()
        {
            return squads;
        }

        /// <summary>
        /// Resolved once nothing is left to do on site; the dead stay on the scene.
        /// </summary>
        public bool isResolved()
        {
            return elements.Values.All(element => element is EventDead);
        }

        /// <summary>
        /// Lets the elements change and the members on site fight or work for deltaTime of game
        /// time. Once nothing is left to do, the first squad on site has resolved the report; when
        /// no member there can do what is left, the squads on site leave unable, and those on their
        /// way go on.
        /// </summary>
        public void iterate(float deltaTime)
        {
            foreach (EventElement element in elements.Values.ToList())
            {
                element.iterate(deltaTime);
            }
            foreach (Squad squad in squads.ToList())
            {
                foreach (TeamMember member in squad.members.ToList())
                {
                    member.getBehavior().iterate(deltaTime);
                }
            }
            if (isResolved() && squads.Count > 0 && reportInstance.wayResolved == ReportInstance.ResolveType.NONEYET)
            {
                reportBase.resolvedBy(squads[0].uiElement);
            }
            else if (squads.Count > 0 && !squads.SelectMany(squad => squad.members).Any(member => member.canWork() && elements.Values.Any(element => member.getBehavior().getEfficiencyFor(element.getCode()) > 0f)))
            {
                squads.ToList().ForEach(squad => reportInstance.detach(squad.uiElement, "unable"));
            }
        }

        /// <summary>
        /// The element replaced by a dead body, which still has to be taken away.
        /// </summary>
        public void die(EventElement element, TeamMember whatWasIt)
        {
            string name = elements.First(pair => pair.Value == element).Key;
            elements[name] = new EventDead(this) { name = "dead", whatWasIt = whatWasIt };
            deaths++;
            GameManager.instance.levelData.statistics.death++;
        }
    }

    /// <summary>
    /// Something to deal with on site, of a work code (CRIMINAL, INJURED, INJURED.HEAVY, FIRE,
    /// TECH, SEARCH); it takes timeToResolve of work at efficiency 1.
    /// </summary>
    public class EventElement : IOnSiteElement
    {
        public EventScene scene;
        public string name = string.Empty;
        public string code = "TECH";
        public float timeToResolve = 10f;
        public OnSiteElementUI iconObject;

        public EventElement(EventScene scene)
        {
            this.scene = scene;
        }

        public virtual string getName()
        {
            return name;
        }

        public virtual string getCode()
        {
            return code;
        }

        public virtual void iterate(float deltaTime)
        {
        }

        /// <summary>
        /// The member did amount of work on it; done, it leaves the scene.
        /// </summary>
        public virtual void workOn(TeamMember member, float amount)
        {
            if ((timeToResolve -= amount) <= 0f)
            {
                scene.removeElement(this);
                resolvedBy(member);
            }
        }

        protected virtual void resolvedBy(TeamMember member)
        {
        }
    }

    /// <summary>
    /// A fire: work is how far it has spread, growing by work / workChange a second; firemen put
    /// it out, taking heat by their fire resistance.
    /// </summary>
    public class FireJob : EventElement
    {
        public float work;
        public float workChange;

        public FireJob(EventScene scene) : base(scene)
        {
            name = "fire";
            code = "FIRE";
        }

        public override void iterate(float deltaTime)
        {
            work += work / workChange * deltaTime;
        }

        public override void workOn(TeamMember member, float amount)
        {
            member.fighter.healthPoints -= amount * (1f - member.getFireResistance());
            if ((work -= amount * 10f) <= 0f)
            {
                scene.removeElement(this);
            }
        }
    }

    /// <summary>
    /// An injured person, whose health changes by hpChange a second, heavily injured below 50;
    /// whatWasIt is the team member it was, if any. First aid treats the light; the heavy are taken
    /// to hospital by a vehicle with room for them.
    /// </summary>
    public class Injuried : EventElement
    {
        public Fighter fighter;
        public float hpChange;
        public TeamMember whatWasIt;
        public PersonDetails person;

        public Injuried(EventScene scene, PersonDetails person) : base(scene)
        {
            this.person = person;
            name = person.name;
        }

        public void setHealthPoints(float healthPoints)
        {
            fighter.healthPoints = healthPoints;
        }

        public override string getCode()
        {
            return fighter.healthPoints < 50f ? "INJURED.HEAVY" : "INJURED";
        }

        public override void iterate(float deltaTime)
        {
            fighter.healthPoints += hpChange * deltaTime;
            if (fighter.healthPoints <= 0f)
            {
                scene.die(this, whatWasIt);
            }
        }

        protected override void resolvedBy(TeamMember member)
        {
            GameManager.instance.levelData.statistics.firstAidGiven++;
            PoliceBase unit = member.assignedTo.uiElement;
            if (getCode() == "INJURED.HEAVY" && unit.injuried.Count < member.assignedTo.getMaxInjuried())
            {
                unit.injuried.Add(this);
            }
        }
    }

    /// <summary>
    /// A death on site, which stays on the scene; whatWasIt is the team member it was, if any.
    /// </summary>
    public class EventDead : EventElement
    {
        public TeamMember whatWasIt;

        public EventDead(EventScene scene) : base(scene)
        {
            code = "DEAD";
        }
    }

    /// <summary>
    /// A criminal, arrested by police work into the unit that holds him. An armed one shoots at
    /// the members on site every second; wounded below 30 he gives up. With no police on site
    /// for 30 seconds he gets away.
    /// </summary>
    public class Criminal : EventElement, Fightable
    {
        public bool armed;
        public Fighter fighter;

        private float timeWithoutPolice;
        private float reload;

        public Criminal(EventScene scene) : base(scene)
        {
            name = "criminal";
            code = "CRIMINAL";
            fighter = new Fighter(this) { marksmanship = 0.4f };
        }

        public override void iterate(float deltaTime)
        {
            List<TeamMember> onSite = scene.getSquads().SelectMany(squad => squad.members).ToList();
            timeWithoutPolice = onSite.Any(member => member.type == "police") ? 0f : timeWithoutPolice + deltaTime;
            if (timeWithoutPolice > 30f)
            {
                scene.criminalsEscaped = true;
                scene.removeElement(this);
            }
            else if (armed && onSite.Count > 0 && (reload -= deltaTime) <= 0f)
            {
                reload = 1f;
                fighter.shootAt(onSite[Random.Range(0, onSite.Count)]);
            }
        }

        public override void workOn(TeamMember member, float amount)
        {
            if (!armed)
            {
                base.workOn(member, amount);
            }
        }

        protected override void resolvedBy(TeamMember member)
        {
            member.assignedTo.uiElement.criminals.Add(this);
        }

        public void takeDamage(Fightable shooter, EquipmentInstance weapon)
        {
            fighter.takeDamage(shooter, weapon);
        }

        public void notifyIsShotAtBy(Fightable shooter)
        {
        }

        public void notifyInjuried()
        {
            armed = false;
        }

        public void notifyDead()
        {
            scene.die(this, null);
        }

        public float getMarksmanship()
        {
            return fighter.marksmanship;
        }

        public EquipmentInstance getWeapon()
        {
            return new EquipmentInstance { ofTypeId = "e_pistol" };
        }

        public OnSiteElementUI getOnSiteElement()
        {
            return iconObject;
        }
    }

    /// <summary>
    /// The report hidden in a search area, found when the sector holding it is searched.
    /// </summary>
    public class SearchElement : EventElement
    {
        public ReportBase searchedReport;

        public SearchElement(EventScene scene) : base(scene)
        {
            code = "SEARCH";
        }

        /// <summary>
        /// The searched report shows up on the map, among the new reports.
        /// </summary>
        public void executeActionsOnEnd()
        {
            searchedReport.gameObject.SetActive(true);
            searchedReport.GetComponent<ReportVisual>().blink();
            GameManager.instance.queuedReportsList.Add(searchedReport.reportInstance);
            GameManager.instance.setReportsButton();
        }

        /// <summary>
        /// Searching happens in the sectors, not by work on site.
        /// </summary>
        public override void workOn(TeamMember member, float amount)
        {
        }
    }
}
