/*
 * Script action whose ExAction only writes its own type name to the console, without reading
 * EventLogData.
 */
using System;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MEAExScript : MAAction
    {
        public MEAExScript()
        {
            
        }

        public override void ExAction()
        {
            Console.WriteLine(GetType().ToString());
        }
    }
}
