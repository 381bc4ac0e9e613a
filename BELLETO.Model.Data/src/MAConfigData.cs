/*
 * Base for named configuration items, each with a display Name and an ObjName, plus IList
 * extensions that generate unused names and test for clashes. Each helper casts every element it
 * reaches to MAConfigData, so a list holding another type throws InvalidCastException. The GetFree
 * methods count up from 1 and return the first candidate that no item in the list already uses.
 */
using System;
using System.Collections;
using System.Linq;
namespace BELLETO.Model.Data
{
    [Serializable]
    public abstract class MAConfigData
    {
        private String _name;
        private String _objName;
        public String Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public String ObjName
        {
            get { return _objName; }
            set { _objName = value; }
        }
    }
    public static class ConfigHepler
    {
        /// <summary>
        /// Example: with items named Camera1 and Camera2 and defaultName "Camera", the loop tries
        /// Camera1, then Camera2, then returns Camera3. Each attempt scans the list again.
        /// </summary>
        public static String GetFreeName(this IList testList, String defaultName)
        {
            var isContains = false;
            int i = 1;
            String _name;
            do
            {
                isContains = false;
                _name = String.Format("{0}{1}", defaultName, i);
                var oldname = _name;
                if (testList.Cast<MAConfigData>().Any(mConfigData => oldname == mConfigData.Name))
                {
                    isContains = true;
                }
                if (isContains) i++;

            } while (isContains);

            return _name;
        }
        /// <summary>
        /// Builds candidates as parent, a dot, then the number, and ignores defaultName; for parent
        /// "Area" with Area.1 taken, it returns Area.2.
        /// </summary>
        public static String GetFreeName(this IList testList, String defaultName, String parentname)
        {
            var isContains = false;
            int i = 1;
            String _name;
            do
            {
                isContains = false;
                _name = String.Format("{0}.{1}", parentname, i);
                var oldname = _name;
                if (testList.Cast<MAConfigData>().Any(mConfigData => oldname == mConfigData.Name))
                {
                    isContains = true;
                }
                if (isContains) i++;

            } while (isContains);

            return _name;
        }
        /// <summary>
        /// Uses the same counting scheme as GetFreeName but checks ObjName, so a value taken only
        /// as a Name does not block it.
        /// </summary>
        public static String GetFreeObjName(this IList testList, String defaultObjName)
        {
            var isContains = false;
            int i = 1;
            String _name;
            do
            {
                isContains = false;
                _name = String.Format("{0}{1}", defaultObjName, i);
                var oldString = _name;
                if (testList.Cast<MAConfigData>().Any(mConfigData => oldString == mConfigData.ObjName))
                {
                    isContains = true;
                }
                if (isContains) i++;

            } while (isContains);

            return _name;
        }
        public static Boolean NameContains(this IList testList, String name)
        {
            return testList.Cast<MAConfigData>().Any(configData => configData.Name == name);
        }
        /// <summary>
        /// Skips the given item by reference, so keeping an item's own current name is not reported
        /// as a clash.
        /// </summary>
        public static Boolean NameContains(this IList testList, MAConfigData item, String name)
        {
            return testList.Cast<MAConfigData>().Any(configData => item != configData && configData.Name == name);
        }
        /// <summary>
        /// Compares the handle string with ObjName, not with Name.
        /// </summary>
        public static Boolean HandleStringContains(this IList testList, String handleString)
        {
            return testList.Cast<MAConfigData>().Any(configData => configData.ObjName == handleString);
        }
    }
}
