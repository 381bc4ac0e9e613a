/*
 * Reply entry for ListStreamGroup; it declares nothing beyond what RInfoBase provides.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization.Json;


namespace BELLETO.Model.WELSANIX
{
    public class ListStreamGroupRInfo : RInfoBase
    {
        public ListStreamGroupRInfo()
        {

        }
    }
}
