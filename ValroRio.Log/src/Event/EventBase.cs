namespace ValroRio.Event
{
    /// <summary>
    /// Base of every event that IEventAggregator.GetEvent hands out.
    /// </summary>
    public abstract class EventBase
    {
    }
}
