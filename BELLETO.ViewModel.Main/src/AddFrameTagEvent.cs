/*
 * Event type carrying an MFrameTag; FrameTagOperator subscribes and opens an add-tag window for
 * each one.
 */
using ValroRio.Event;
using BELLETO.Model.ISDK;

namespace BELLETO.ViewModel.Main
{
    public class AddFrameTagEvent : CompositePresentationEvent<MFrameTag>
    {
    }
}
