using System.Collections.Generic;
using System.Linq;
using Call911.Report;

namespace Call911.GameLogic
{
    /// <summary>
    /// What is going on at a report's site: its elements by name (criminals, injured, fires, ...)
    /// and the squads that have arrived.
    /// </summary>
    public class EventScene
    {
        public Dictionary<string, EventElement> elements = new Dictionary<string, EventElement>();
        public ReportInstance reportInstance;
        public ReportBase reportBase;
        public bool criminalsEscaped;

        private readonly List<Squad> squads = new List<Squad>();

        public EventScene(ReportInstance reportInstance)
        {
            this.reportInstance = reportInstance;
        }

        public Dictionary<string, EventElement> getElements()
        {
            return elements;
        }

        public void addElement(string name, EventElement element)
        {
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

        public void addSquad(Squad squad)
        {
            if (!squads.Contains(squad))
            {
                squads.Add(squad);
            }
        }

        public List<Squad> getSquads()
        {
            return squads;
        }

        /// <summary>
        /// Resolved once nothing is left to do on site.
        /// </summary>
        public bool isResolved()
        {
            return elements.Count == 0;
        }

        /// <summary>
        /// Lets the elements and the members on site work for deltaTime of game time. Once nothing
        /// is left to do, the first squad on site has resolved the report.
        /// </summary>
        public void iterate(float deltaTime)
        {
            // pending #10
            if (isResolved() && squads.Count > 0 && reportInstance.wayResolved == ReportInstance.ResolveType.NONEYET)
            {
                reportBase.resolvedBy(squads[0].uiElement);
            }
        }
    }

    /// <summary>
    /// Something to deal with on site; it takes timeToResolve of work.
    /// </summary>
    public class EventElement
    {
        public EventScene scene;
        public string name = string.Empty;
        public float timeToResolve;
        public OnSiteElementUI iconObject;

        public EventElement(EventScene scene)
        {
            this.scene = scene;
        }

        public virtual string getName()
        {
            return name;
        }
    }

    /// <summary>
    /// A fire: work is how far it has spread, workChange how fast it spreads.
    /// </summary>
    public class FireJob : EventElement
    {
        public float work;
        public float workChange;

        public FireJob(EventScene scene) : base(scene)
        {
        }
    }

    /// <summary>
    /// An injured person, whose health changes by hpChange a second; whatWasIt is the team member
    /// it was, if any.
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
    }

    /// <summary>
    /// A dead body; whatWasIt is the team member it was, if any.
    /// </summary>
    public class EventDead : EventElement
    {
        public TeamMember whatWasIt;

        public EventDead(EventScene scene) : base(scene)
        {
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
        }

        public void executeActionsOnEnd()
        {
            // pending #11
        }
    }
}
