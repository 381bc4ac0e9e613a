/*
 * Sound action that picks a wave file under SysData\PlaySound in the application base directory
 * and hands its path to MCISendCom.PlaySound.
 */
using System;
using BELLETO.Model.Common;

namespace BELLETO.Model.Data
{
    [Serializable]
    public class MEAPlaySound : MAAction
    {
        private Boolean _isDefaultSound;
        private String _clientFilePath;

        public MEAPlaySound()
        {
            ActionType = ActionTypes.MEAPlaySound;
        }
        public Boolean IsDefaultSound
        {
            get { return _isDefaultSound; }
            set { _isDefaultSound = value; }
        }
        public String ClientFilePath
        {
            get { return _clientFilePath; }
            set { _clientFilePath = value; }
        }
        public override void ExAction()
        {
            String filePath = null;
            // IsDefaultSound takes priority. ClientFilePath is only tested for being non-empty,
            // and the fixed ClientFile.wav plays rather than that path. When neither case applies,
            // nothing plays.
            if (IsDefaultSound)
            { filePath = AppDomain.CurrentDomain.BaseDirectory + @"SysData\PlaySound\DefaultFile.wav"; }
            else if (!String.IsNullOrEmpty(ClientFilePath))
            { filePath = AppDomain.CurrentDomain.BaseDirectory + @"SysData\PlaySound\ClientFile.wav"; }

            if(filePath != null)
            MCISendCom.PlaySound(filePath);

        }
    }
}
