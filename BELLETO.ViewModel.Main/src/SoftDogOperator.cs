/*
 * View model exposing CheckSoftDog, which as written returns true on every call and reads no other
 * state.
 */
using System.Windows;
using BELLETO.ViewModel.Base;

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
