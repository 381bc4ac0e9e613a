/*
 * Callback signatures for map drawing: one carries DrawCompletedArgs, the other only the sender.
 */
namespace BELLETO.View.Main
{
    public delegate void DrawCompletedHandler(object sender, DrawCompletedArgs e);

    public delegate void DrawHandler(object sender);
}
