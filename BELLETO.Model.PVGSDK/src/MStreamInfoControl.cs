/*
 * Holds one stream value as a plain double, with no conversion or SDK call.
 */
using System;
using BELLETO.Model.ISDK;

namespace BELLETO.Model.PVGSDK
{
    [Serializable]
    public class MStreamInfoControl : MIStreamInfoControl
    {
        double _streamValue;

        public double StreamValue
        {
            get { return _streamValue; }
            set { _streamValue = value; }
        }
    }

}
