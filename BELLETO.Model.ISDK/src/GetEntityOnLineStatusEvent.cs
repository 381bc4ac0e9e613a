/*
 * Event type carrying a bool payload, with all its behaviour inherited from
 * CompositePresentationEvent.
 */
using ValroRio.Event;

namespace BELLETO.Model.ISDK
{
    public class GetEntityOnLineStatusEvent : CompositePresentationEvent<bool>
    {

    }
}
