/*
 * Forwards a prebuilt GetStreamGroup command string verbatim by GET and reads the answer as
 * GetStreamGroupRelay.
 */
namespace BELLETO.Model.WELSANIX
{
    public class GetStreamGroupCommand : CommandBase<GetStreamGroupRelay>
    {
        public GetStreamGroupCommand(string cmd)
            : base(cmd, "GetStreamGroup")
        {
        }

        protected override string GenerationJsonString(params object[] param)
        {
            return string.Empty;
        }
    }
}
