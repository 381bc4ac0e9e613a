/*
 * Builds the display-options page from the DisplayTypes enum: one check box per enum name, read
 * from and written back to GlobalManager.ParamM under the key "<name>Show". StreamValue adds a
 * pair of radio buttons below its check box. OSDInfo adds a stack panel holding an integer up-down
 * control. Both are enabled or disabled from their check box through IsCheckedChanged handlers.
 * Confirming writes every value back to the parameter store, publishes DisplayOptionChangeEvent
 * and ServerOSDEvent, then rebuilds the controls from the stored values; cancelling only rebuilds
 * them, which discards edits.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BELLETO.Model.Data;
using BELLETO.ViewModel.Base;
using BELLETO.Model.Common;

namespace BELLETO.ViewModel.Main
{
    public class DisplayOperator : ConfigControl
    {
        private RadioButtonControlData _rdByteBtn;
        public RadioButtonControlData RDByteBtn
        {
            get { return _rdByteBtn; }
        }

        private RadioButtonControlData _rdbitBtn;
        public RadioButtonControlData RDbitBtn
        {
            get { return _rdbitBtn; }
        }

        public DisplayOperator()
        {
            _controlNameKey = "DisplayConfigLabel";
            InitData();
        }

        /// <summary>
        /// Rebuilds the control list from scratch, so it runs in the constructor, after OK and on
        /// cancel. Stored values go through bool.Parse and int.Parse, which throw on text that is
        /// not a boolean or an integer. Missing keys fall back to "True" and "10004".
        /// </summary>
        protected sealed override void InitData()
        {
            ObjectControlS.Clear();
            foreach (var item in Enum.GetNames(typeof(DisplayTypes)))
            {
                var show = bool.Parse(GlobalManager.ParamM[item + "Show", "True"]);
                var checkBox = new CheckBoxControlData
                {
                    ControlNameKey = item + "Label",
                    IdentificationTag = item,
                    IsChecked = show
                };

                // The OSDInfo check box is held back here and added in its own branch below,
                // directly ahead of its stack panel.
                if (item != "OSDInfo")
                {
                    _objectControlS.Add(checkBox);
                }
                else
                {
                    _osdCheckBox = checkBox;
                }

                if (item == "StreamValue")
                {
                    // The radio buttons start enabled only when StreamValue is shown; this handler
                    // keeps them in step afterwards.
                    checkBox.IsCheckedChanged += StreamValueIsCheckedChanged;
                    _rdByteBtn = new RadioButtonControlData
                    {
                        GroupName = item + "Type",
                        ControlName = "以 B/S 为单位",
                        IsEnabled = checkBox.IsChecked,
                        Margin = new Thickness(20, 1, 0, 0)
                    };
                    // Only the byte button's state is stored, under the group name
                    // "StreamValueType". The bit button is set to its inverse, so exactly one of
                    // the pair starts checked.
                    _rdByteBtn.IsChecked = bool.Parse(GlobalManager.ParamM[_rdByteBtn.GroupName, bool.TrueString]);
                    _objectControlS.Add(_rdByteBtn);

                    _rdbitBtn = new RadioButtonControlData
                    {
                        GroupName = item + "Type",
                        ControlName = "以 b/s 为单位",
                        IsEnabled = checkBox.IsChecked,
                        Margin = new Thickness(20, 1, 0, 0),
                        IsChecked = !_rdByteBtn.IsChecked
                    };
                    _objectControlS.Add(_rdbitBtn);
                }

                if (item == "OSDInfo")
                {
                    _objectControlS.Add(_osdCheckBox);
                    _osdStackPanel = new StackPanelControlData
                    {
                        IdentificationTag = item,
                        TitleString = "辖区级别 ",
                        RelationObject = this
                    };

                    _areaUpdown = new UpdownControlData<int>
                    {
                        ControlNameKey = item + "AreaSelectedItem",
                        IsEnabled = show,
                        RelationObject = this,
                        MinItem = 1,
                        MaxItem = 8,
                        DefaultItem = 1
                    };
                    // The stored value is offset by 10003 from the up-down value: the default
                    // 10004 gives SelectedItem 1, and 10011 gives 8, the top of the 1 to 8 range.
                    // ExOKCommand adds the same offset back.
                    var val = int.Parse(GlobalManager.ParamM[_areaUpdown.ControlNameKey, "10004"]);
                    _areaUpdown.SelectedItem = val - 10000 - 3;

                    _osdStackPanel.ChildData = _areaUpdown;
                    _objectControlS.Add(_osdStackPanel);
                    // Subscribed before IsChecked is assigned again; the up-down's starting
                    // enablement is already set from show in its initializer.
                    _osdCheckBox.IsCheckedChanged += OSDInfoIsCheckChanged;
                    _osdCheckBox.IsChecked = show;
                }
            }

            base.InitData();
        }

        /// <summary>
        /// Keeps both unit radio buttons enabled only while the StreamValue check box is checked.
        /// </summary>
        private void StreamValueIsCheckedChanged(object sender, EventArgs e)
        {
            var o = sender as CheckBoxControlData;
            if (o != null)
            {
                _rdByteBtn.IsEnabled = o.IsChecked;
                _rdbitBtn.IsEnabled = o.IsChecked;
            }
        }

        /// <summary>
        /// Enables the area up-down only while the OSDInfo check box is checked.
        /// </summary>
        private void OSDInfoIsCheckChanged(object sender, EventArgs e)
        {
            var o = sender as CheckBoxControlData;
            if (o != null)
            {
                _areaUpdown.IsEnabled = o.IsChecked;
            }
        }

        private StackPanelControlData _osdStackPanel;
        public StackPanelControlData OsdStackPanel
        {
            get { return _osdStackPanel; }
            set
            {
                _osdStackPanel = value;
                NotifyChange();
            }
        }

        private CheckBoxControlData _osdCheckBox;
        public CheckBoxControlData OsdCheckBox
        {
            get { return _osdCheckBox; }
            set
            {
                _osdCheckBox = value;
                NotifyChange();
            }
        }

        private UpdownControlData<int> _areaUpdown;
        public UpdownControlData<int> AreaUpdown
        {
            get { return _areaUpdown; }
            set
            {
                _areaUpdown = value;
                NotifyChange();
            }
        }

        /// <summary>
        /// Every check box in the list, including the OSDInfo one added in InitData, is saved as
        /// "&lt;tag&gt;Show". The area value is converted back with the 10003 offset, so
        /// SelectedItem 2 is stored and published as "10005". ServerOSDEvent receives a two-element
        /// array: that value and the OSD check state.
        /// </summary>
        protected override void ExOKCommand()
        {
            foreach (var controlData in _objectControlS)
            {
                if (controlData is CheckBoxControlData)
                {
                    var checkBoxControlData = controlData as CheckBoxControlData;
                    GlobalManager.ParamM[checkBoxControlData.IdentificationTag + "Show"] = checkBoxControlData.IsChecked.ToString();
                }
            }
            GlobalManager.ParamM[_osdCheckBox.IdentificationTag + "Show"] = _osdCheckBox.IsChecked.ToString();
            var val = _areaUpdown.SelectedItem + 10000 + 3;
            GlobalManager.ParamM[_areaUpdown.ControlNameKey] = val.ToString();

            GlobalManager.ParamM[_rdByteBtn.GroupName] = _rdByteBtn.IsChecked.ToString();

            GlobalManager.EventAggreator.GetEvent<DisplayOptionChangeEvent>().Publish(null);
            GlobalManager.EventAggreator.GetEvent<ServerOSDEvent>().Publish(new[] { val.ToString(), _osdCheckBox.IsChecked.ToString() });
            base.ExOKCommand();
            // Rebuilds the controls from the freshly stored values after the base handler has run.
            InitData();
        }
        protected override void ExCancleCommand()
        {
            InitData();
        }
    }
}
