/*
 * Passes a prebuilt ListStreamGroup command string through unchanged by GET, expecting a
 * ListStreamGroupRelay in reply.
 */
namespace BELLETO.Model.WELSANIX
{
    public class GetListStreamGroupCommand : CommandBase<ListStreamGroupRelay>
    {
        public GetListStreamGroupCommand(string cmd) : base(cmd, "ListStreamGroup")
        {
        }

        protected override string GenerationJsonString(params object[] param)
        {
            return string.Empty;
        }
    }
}
