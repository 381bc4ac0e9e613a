/*
 * Event-log write record that adds object, title, channel, device and server fields.
 */
namespace BELLETO.Model.ISDK
{
    public class MWriteEventLog : MWriteServerLog
    {
      

        public string obj;

        public string title;

        public string channel;

        public string device;

        public string server;
    }
}
