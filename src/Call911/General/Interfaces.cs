using Call911.Managers;

namespace Call911.General
{
    /// <summary>
    /// Set up by the game manager when its object is made.
    /// </summary>
    public interface IInitializable
    {
        void Initialize();
    }

    /// <summary>
    /// Listens to the game's events.
    /// </summary>
    public interface IEventSubscriber
    {
        void SubscribeToEvents(GameEvents events);

        void UnSubscribeFromEvents(GameEvents events);
    }

    /// <summary>
    /// Something that acts on the map: a unit or a report.
    /// </summary>
    public interface IActor
    {
    }

    /// <summary>
    /// The component that tells about an actor.
    /// </summary>
    public interface IInfo
    {
    }

    /// <summary>
    /// The component that decides what an actor does.
    /// </summary>
    public interface IBehaviour
    {
    }
}
