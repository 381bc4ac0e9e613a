/*
 * Code-behind for the log query control, whose two combo boxes, comboOp and comboEv, act as lists
 * of check boxes. When either combo's data context becomes a LogTypeInfos, its items are rebuilt
 * from that object's ObjectControlS, keeping the first existing item. Picking an item toggles the
 * check box inside that item's container and passes the combo box to the view model's CheckLogType
 * command. The drop-down-closed handler forwards its sender to OnCloseDropDown. Both paths need
 * the control's DataContext to be a ServerLogManageContent view model.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using WPFCtl.Simple;
using BELLETO.Model.ISDK;
using BELLETO.ViewModel.Main;
using ValroRio;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using System.Windows.Controls.Primitives;
using BELLETO.View.Common;

namespace BELLETO.View.Main
{
    public partial class ServerLogQueryCtl : UserControl
    {
        public ServerLogQueryCtl()
        {
            InitializeComponent();
            // The handlers are hooked after InitializeComponent because comboOp and comboEv exist
            // only once the markup has loaded.
            IniData();
        }
        
        private void IniData()
        {
            comboOp.DataContextChanged+=new DependencyPropertyChangedEventHandler(comboBox_DataContextChanged);
            comboEv.DataContextChanged += new DependencyPropertyChangedEventHandler(comboBox_DataContextChanged);
        }
        #region DataContextChanged
        /// <summary>
        /// Items are added in code, so the combo box must not use ItemsSource, since WPF forbids
        /// Items.Add while it is set. If the new context is not a LogTypeInfos, including null, the
        /// list is left unchanged.
        /// </summary>
        private void comboBox_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            LogTypeInfos types = e.NewValue as LogTypeInfos;
            if (types != null)
            {
                ComboBox comboBox = sender as ComboBox;
                // Only the first item survives each rebuild. For example, 5 items become 1, and
                // the new entries follow it. With one item or none, nothing is removed.
                if (comboBox.Items.Count > 1)
                {
                    object o1 = comboBox.Items[0];
                    comboBox.Items.Clear();
                    comboBox.Items.Add(o1);
                }
                // Entries are appended after the kept first item, in the order ObjectControlS
                // yields them.
                foreach (ControlData p in types.ObjectControlS)
                {
                    comboBox.Items.Add(p);
                } 
            }
        }
        #endregion

        #region SelectionChanged
        private void comboEv_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A change that only removes items, such as a cleared selection, carries no added item
            // and is ignored.
            if (e.AddedItems.Count == 0) return;
            ExVMMethod(sender, e.AddedItems[0]);
        }

        private void comboOp_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0) return;
            ExVMMethod(sender, e.AddedItems[0]);
        }

        #region Private
        /// <summary>
        /// The container is looked up through the item container generator, so it exists only once
        /// the item's container has been generated.
        /// </summary>
        private void ExVMMethod(object sender, object addItem)
        {
            ComboBox comboBox = sender as ComboBox;
            ComboBoxItem selectedItem =
                (ComboBoxItem)comboBox.ItemContainerGenerator.ContainerFromItem(addItem);
            // The first CheckBox found under the item container is used, so the container must
            // hold at least one for cts[0] to exist.
            List<CheckBox> cts = UIHelper.GetChildObjects<CheckBox>(selectedItem, typeof(CheckBox));
            CheckBox ck = cts[0];
            // The check box is flipped before Execute, so the command sees the types in their new
            // state.
            ck.IsChecked = !cts[0].IsChecked;
            // The full name picks the view model class rather than the view class of the same name
            // in this namespace.
            BELLETO.ViewModel.Main.ServerLogManageContent sVMData = this.DataContext as BELLETO.ViewModel.Main.ServerLogManageContent;
            sVMData.ServerLogOper.ConditionOPer.CheckLogType.Execute(comboBox);
        }  
        #endregion
        #endregion

        #region DropDownClosed
        private void comboOp_DropDownClosed(object sender, EventArgs e)
        {
            BELLETO.ViewModel.Main.ServerLogManageContent sVMData = this.DataContext as BELLETO.ViewModel.Main.ServerLogManageContent;
            sVMData.ServerLogOper.ConditionOPer.OnCloseDropDown(sender);
        } 
        #endregion       
    }
}
