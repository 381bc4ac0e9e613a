/*
 * Forwards a prebuilt SetOutput command string verbatim by GET and reads the answer as
 * SetOutputRelay.
 */
namespace BELLETO.Model.WELSANIX
{
    public class SetOutputCommand : CommandBase<SetOutputRelay>
    {
        public SetOutputCommand(string cmd)
            : base(cmd, "SetOutput")
        {
        }

        protected override string GenerationJsonString(params object[] param)
        {
            return string.Empty;
        }
    }
}
