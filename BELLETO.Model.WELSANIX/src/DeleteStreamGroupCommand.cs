/*
 * Carries a prebuilt DeleteStreamGroup command string, sent verbatim by GET and answered with a
 * DeleteStreamGroupRelay.
 */
namespace BELLETO.Model.WELSANIX
{
    public class DeleteStreamGroupCommand : CommandBase<DeleteStreamGroupRelay>
    {
        public DeleteStreamGroupCommand(string cmd)
            : base(cmd, "DeleteStreamGroup")
        {
        }

        protected override string GenerationJsonString(params object[] param)
        {
            return string.Empty;
        }
    }
}
