/*
 * Holds process-wide static references to SDK helper objects that are created at run time from a
 * named assembly. InitSDKObject must run before any of these properties is read, because they stay
 * null until then. ClearData releases only the entity helper; the other references stay set until
 * the next InitSDKObject replaces them.
 */
using BELLETO.Model.Common;

namespace BELLETO.Model.ISDK
{
    public class GlobalSDKData
    {
        /// <summary>
        /// Each call replaces every helper except KeyboardA with a new object. Four of them receive
        /// mServer, EventA gets no argument and SDKInfosA gets null. The direct casts raise
        /// InvalidCastException if a created object has another type.
        /// </summary>
        public static void InitSDKObject(string assembly, MIServer mServer)
        {
            EntityA = (MIEntityAssist)CreatorCom.CreateObjectByParam(assembly, "MEntityAssist", mServer);
            EventA = (MIEventAssist)CreatorCom.CreateObject(assembly, "MEventAssist");
            ServerLogA = (MIServerLogAssist)CreatorCom.CreateObjectByParam(assembly, "MServerLogAssist", mServer);
            FrameTagA = (MIFrameTagAssist)CreatorCom.CreateObjectByParam(assembly, "MFrameTagAssist", mServer);
            SDKInfosA = (MIGlobalSDKInfos)CreatorCom.CreateObjectByParam(assembly, "GlobalSDKInfos", null);
            UserDataA = (MIUserDataAssist)CreatorCom.CreateObjectByParam(assembly, "MUserDataAssist", mServer);
            // KeyboardA comes from a separate assembly named in GlobalManager.DefaultM and is
            // created only once, so later calls keep the first instance.
            if (KeyboardA == null)
                KeyboardA = (MIKeyboardControl)CreatorCom.CreateObject(GlobalManager.DefaultM["OtherSDKAssemblyName"], "MKeyboardControl");
        }

        /// <summary>
        /// 实体相关;
        /// </summary>
        public static MIEntityAssist EntityA { get; private set; }

        public static MIEventAssist EventA { get; private set; }

        public static MIServerLogAssist ServerLogA { get; private set; }

        public static MIFrameTagAssist FrameTagA { get; private set; }

        public static MIGlobalSDKInfos SDKInfosA { get; private set; }

        public static MIUserDataAssist UserDataA { get; private set; }

        public static MIKeyboardControl KeyboardA { get; private set; }

        public static bool LoginTypeIsZJM { get; set; }

        /// <summary>
        /// Calls the entity helper's own ClearData before dropping it, so EntityA reads null until
        /// InitSDKObject runs again; a second call does nothing.
        /// </summary>
        public static void ClearData()
        {
            if (EntityA != null)
            {
                EntityA.ClearData();
                EntityA = null;
            }
        }
    }
}
