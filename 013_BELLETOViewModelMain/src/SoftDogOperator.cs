using System.Windows;
using Common;
using BELLETO.Model.Data.NC.DataModel;
using BELLETO.ViewModel.Base;
using ServerModule;

namespace BELLETO.ViewModel.Main
{
    public class SoftDogOperator: ViewModelBase 
    {
        /// <summary>
        /// 检查软狗
        /// </summary>
        /// <returns></returns>
        public bool CheckSoftDog()
        {
            return true;
        }
    }
}
