/*
 * Forwards a prebuilt QueryRecord command string by GET and deserializes the answer into
 * QueryRecordRelay.
 */
namespace BELLETO.Model.WELSANIX
{
    public class QueryRecordCommand : CommandBase<QueryRecordRelay>
    {
        public QueryRecordCommand(string cmd) : base(cmd, "QueryRecord")
        {
        }

        protected override string GenerationJsonString(params object[] param)
        {
            return string.Empty;
        }
    }
}
