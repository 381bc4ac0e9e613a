/*
 * Declares an internal class whose only member is an empty constructor.
 */
using System.Xml.Serialization;

namespace Calrolia.DecoderService.Manager
{
    internal class DecoderObjectData
    {


        public DecoderObjectData()
        {


        }
    }
}
