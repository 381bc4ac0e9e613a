/*
 * Loads and saves the linkage rule list through MAConfigAssist, falling back to an empty list when
 * loading yields none. SaveData puts LinkRuleList back into Source before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BELLETO.Model.Data
{
    public class MLinkRuleAssist : MAConfigAssist
    {
        public List<MLinkRule> LinkRuleList { get; set; }

        public MLinkRuleAssist(string _filename) : base(_filename)
        {
            SourceType = typeof(List<MLinkRule>);
            // Types receives every type in this assembly that derives from MAAction, directly or
            // indirectly, and is set before Load runs.
            Types = (from t in Assembly.GetExecutingAssembly().GetTypes()
                        where IsSubClassOf(t, typeof (MAAction))
                        select t).ToArray();
            Load();
            LinkRuleList = (Source as List<MLinkRule>)??new List<MLinkRule>();
        }

        private bool IsSubClassOf(Type type,Type baseType)
        {
            // Walks up the base-type chain starting from the type's parent, so baseType itself is
            // excluded. For example, with C : B : MAAction, both C and B give true.
            for (Type t = type.BaseType; t != null; t = t.BaseType)
            {
                if (t == baseType)
                {
                    return true;
                }
            }
            return false;
        }

        public override bool SaveData()
        {
            Source = LinkRuleList;
            return Save();
        }
    }
}
