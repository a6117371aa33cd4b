namespace FS.Events
{
    /// <summary>
    /// Base of everything sent through the EventManager.
    /// </summary>
    public abstract class Event
    {
    }
}
