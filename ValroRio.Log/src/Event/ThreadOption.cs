namespace ValroRio.Event
{
    /// <summary>
    /// The thread on which a subscriber of a CompositePresentationEvent is called.
    /// </summary>
    public enum ThreadOption
    {
        /// <summary>On the publisher's thread, before Publish returns.</summary>
        PublisherThread,
        /// <summary>On the UI thread (the synchronization context seen at Subscribe), posted; on the publisher's thread when there is none.</summary>
        UIThread,
        /// <summary>On a thread-pool thread.</summary>
        BackgroundThread
    }
}
