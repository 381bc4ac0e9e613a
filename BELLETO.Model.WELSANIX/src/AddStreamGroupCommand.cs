/*
 * Wraps a ready-made AddStreamGroup command string, which the base stores verbatim and sends by
 * GET.
 */
namespace BELLETO.Model.WELSANIX
{
    public class AddStreamGroupCommand : CommandBase<AddStreamGroupRelay>
    {
        public AddStreamGroupCommand(string cmd) : base(cmd, "AddStreamGroup")
        {
        }

        protected override string GenerationJsonString(params object[] param)
        {
            return string.Empty;
        }
    }
}
