using System.Collections.Generic;
using System.Xml.Serialization;

namespace BELLETO.ViewModel.Base
{
    /// <summary>
    /// The operator of a tree: its items by name, and its checked items, with those checked and
    /// unchecked since the initial state (SelectControlsIniState).
    /// </summary>
    public class OperatorControl : ObjectControl
    {
        private readonly Dictionary<string, ObjectControl> _objectControlsDic = new Dictionary<string, ObjectControl>();
        private readonly Dictionary<string, bool> _selectControlsIniState = new Dictionary<string, bool>();
        private readonly ControlDataCollection _addObjectControlS = new ControlDataCollection();
        private readonly ControlDataCollection _subObjectControlS = new ControlDataCollection();

        [XmlIgnore]
        public Dictionary<string, ObjectControl> ObjectControlsDic
        {
            get { return _objectControlsDic; }
        }

        /// <summary>
        /// The initially checked items by HandleString.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, bool> SelectControlsIniState
        {
            get { return _selectControlsIniState; }
        }

        /// <summary>
        /// Items checked that were not checked initially.
        /// </summary>
        [XmlIgnore]
        public ControlDataCollection AddObjectControlS
        {
            get { return _addObjectControlS; }
        }

        /// <summary>
        /// Items unchecked that were checked initially.
        /// </summary>
        [XmlIgnore]
        public ControlDataCollection SubObjectControlS
        {
            get { return _subObjectControlS; }
        }

        public ObjectControl GetWithObjName(string objName)
        {
            ObjectControl objectControl;
            _objectControlsDic.TryGetValue(objName, out objectControl);
            return objectControl;
        }

        /// <summary>
        /// Follows the check of an item of the tree.
        /// </summary>
        internal void ChildCheckedThreeChanged(ObjectControl item)
        {
            bool initial;
            bool isInitial = item.HandleString != null && _selectControlsIniState.TryGetValue(item.HandleString, out initial) && initial;
            if (item.IsCheckedThree == true)
            {
                if (!_selectedObjectControlS.Contains(item)) _selectedObjectControlS.Add(item);
                if (!isInitial && !_addObjectControlS.Contains(item)) _addObjectControlS.Add(item);
                _subObjectControlS.Remove(item);
            }
            else
            {
                _selectedObjectControlS.Remove(item);
                _addObjectControlS.Remove(item);
                if (isInitial && !_subObjectControlS.Contains(item)) _subObjectControlS.Add(item);
            }
        }
    }
}
