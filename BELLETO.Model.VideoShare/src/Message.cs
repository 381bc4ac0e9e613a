/*
 * Root of the signaling XML: a command string plus a Params block, which the constructor creates
 * so callers can set its fields directly.
 */
namespace BELLETO.Model.VideoShare
{
    using System;

    [Serializable]
    public class Message
    {
        private string _Command;
        private Params _Params;

        public Message()
        {
            this.Params = new Params();
        }

        public string Command
        {
            get => _Command;
            set => _Command = value;
        }

        public Params Params
        {
            get => _Params;
            set => _Params = value;
        }
    }
}
