/*
 * Provides the two MVVM base pieces: BaseCommand adapts a pair of delegates to ICommand, and
 * ViewModelBase raises PropertyChanged for derived view models. BaseCommand stores its delegates
 * once at construction and ties its CanExecuteChanged to WPF's CommandManager, while ViewModelBase
 * gives subclasses a single notify path.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace BrilaVia.ViewModel.Base
{
    /// <summary>
    /// 命令基类
    /// </summary>
    public class BaseCommand : ICommand
    {
        #region Fields
        /// <summary> 构造命令 </summary>
        readonly Predicate<object> canExecuteAction;

        /// <summary> 命令执行体 </summary>
        readonly Action<object> ExecuteAction;
        #endregion //Fields
        #region Constructors
        /// <summary>
        /// 构造Command执行实例
        /// </summary>
        public BaseCommand(Action<object> Execute) : this(null, Execute) { }
        /// <summary>
        /// 构造Command实例
        /// </summary>
        /// <param name="canExecute">构造命令是否可执行</param>
        /// <param name="Execute">命令执行体</param>
        public BaseCommand(Predicate<object> canExecute, Action<object> Execute)
        {
            // Only the execute delegate is required; a null canExecute is allowed and means the
            // command is always enabled.
            if (Execute == null)
            {
                throw new ArgumentNullException("Execute Cannot be Null");
            }
            canExecuteAction = canExecute;
            ExecuteAction = Execute;
        }
        #endregion //Constructors

        #region ICommand Members
        /// <summary>
        /// 是否可以执行
        /// </summary>
        /// <param name="parameter">参数</param>
        /// <returns></returns>
        public bool CanExecute(object parameter)
        {
            // A null predicate short-circuits to true; otherwise the predicate's answer decides.
            return canExecuteAction == null || canExecuteAction(parameter);
        }
        /// <summary>
        /// 命令执行状态改变触发事件
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // Handlers go to CommandManager.RequerySuggested rather than a private list, so WPF
            // re-queries CanExecute on its own input and focus changes.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="parameter">参数</param>
        public void Execute(object parameter)
        {
            ExecuteAction(parameter);
        }
        #endregion
    }

    /// <summary>
    /// VM基类
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged四件套

        /// <summary>
        /// ViewModel类 属性发生改变
        /// 触发WPF页面绑定属性值发生改变事件
        /// </summary>
        public void NotifyChanged()
        {
            // Passing null signals that every property may have changed, so WPF refreshes all
            // bindings on this object.
            NotifyChanghed(null);
        }

        public void NotifyChanghed(string propertyName)
        {
            // With no subscribers nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 属性发生改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
       
    }
}
