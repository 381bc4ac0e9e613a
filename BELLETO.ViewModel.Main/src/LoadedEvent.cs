/*
 * Declares a presentation event whose payload is a single bool.
 */
using ValroRio.Event;

namespace BELLETO.ViewModel.Main
{
    public class LoadedEvent : CompositePresentationEvent<bool>
    {
    }
}
