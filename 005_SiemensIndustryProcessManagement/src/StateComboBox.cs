/*
 * Shows the states of a state model definition in a drop-down list and tracks one selected state.
 * The definition and the filter properties only store their values until the window handle exists.
 * After that, each change rebuilds the list, and OnHandleCreated does the first fill. The list is
 * built depth-first and sorted by name at each level, and each entry remembers its nesting depth
 * so its text can be indented while the list is open. Code-driven list changes raise a suspend
 * counter so that OnSelectedIndexChanged ignores them. SelectedStateChanged fires only when the
 * selected state reference actually changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools
{
    public class StateComboBox : ComboBox
    {
        #region Fields

        /// <summary>
        /// Counts nested code-driven list updates; while it is above zero, OnSelectedIndexChanged
        /// does not call UpdateSelection.
        /// </summary>
        int _SuspendEvents;
        /// <summary>
        /// True only while the drop-down is open; Item.ToString reads it to pick the indented form.
        /// </summary>
        bool _NameWithIndent;

        StateModelDefinition _StateModelDefinition;
        StateModelDefinitionState _SelectedState;
        /// <summary>
        /// Path form used for the closed box; DiscreteStatesOnly switches it off and back on.
        /// </summary>
        bool _NameWithPath = true;
        bool _WithDeleted;
        bool _DiscreteStatesOnly;
        bool _AllowSelectNone;
        /// <summary>
        /// Deepest ParentCount that AddItems still lists; the property keeps it within 0 to 3.
        /// </summary>
        byte _MaxParents = 3;
        /// <summary>
        /// One shared instance for the "no state" entry; EmptyItem does not override Equals, so
        /// selecting it relies on this exact object being in Items.
        /// </summary>
        EmptyItem _EmptyItem = new EmptyItem();

        #endregion Fields
        #region Constructors
        public StateComboBox()
        {
            // The user can only pick existing entries, and the insertion order from AddItems is
            // kept so each substate stays under its parent.
            DropDownStyle = ComboBoxStyle.DropDownList;
            Sorted = false;
        }
        #endregion Constructors
        #region events
        /// <summary>
        /// Raised from UpdateSelection for both user picks and code-driven selection, but only when
        /// the state reference differs from the previous one.
        /// </summary>
        public event EventHandler SelectedStateChanged;
        #endregion events
        #region Properties
        [System.ComponentModel.Category("State Model")]
        public StateModelDefinition StateModelDefinition
        {
            get { return _StateModelDefinition; }
            set
            {
                if (_StateModelDefinition != value)
                {
                    _StateModelDefinition = value;
                    // Without a handle the list is filled later by OnHandleCreated, so nothing is
                    // lost.
                    if (IsHandleCreated) FillList();
                }
            }
        }

        [System.ComponentModel.Category("State Model")]
        public StateModelDefinitionState SelectedState
        {
            get { return _SelectedState; }
            set
            {
                if (_SelectedState != value)
                {
                    // SetSelection also stores the value through UpdateSelection, which can raise
                    // SelectedStateChanged.
                    if (IsHandleCreated) SetSelection(value);
                    else _SelectedState = value;
                }
            }
        }

        [System.ComponentModel.Category("State Model")]
        public bool WithDeleted
        {
            get { return _WithDeleted; }
            set
            {
                if (_WithDeleted != value)
                {
                    _WithDeleted = value;
                    if (IsHandleCreated) FillList();
                }
            }
        }

        [System.ComponentModel.Category("State Model")]
        public bool DiscreteStatesOnly
        {
            get { return _DiscreteStatesOnly; }
            set
            {
                if (_DiscreteStatesOnly != value)
                {
                    _DiscreteStatesOnly = value;
                    // A discrete-only list is flat, so the closed box shows the plain name instead
                    // of the path.
                    _NameWithPath = !value;
                    if (IsHandleCreated) FillList();
                }
            }
        }

        [System.ComponentModel.Category("State Model")]
        public bool AllowSelectNone
        {
            get { return _AllowSelectNone; }
            set
            {
                if (_AllowSelectNone != value)
                {
                    _AllowSelectNone = value;
                    if (IsHandleCreated) FillList();
                }
            }
        }

        [System.ComponentModel.Category("State Model")]
        public byte MaxParents
        {
            get { return _MaxParents; }
            set
            {
                if (_MaxParents != value)
                {
                    _MaxParents = value;
                    if (_MaxParents < 0) _MaxParents = 0;
                    // Values above 3 are stored as 3; for example, setting 5 keeps 3.
                    if (_MaxParents > 3) _MaxParents = 3;
                    if (IsHandleCreated) FillList();
                }
            }
        }
        #endregion Properties

        #region Overrides
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);


            // All property changes made before this point take effect here.
            FillList();
        }

        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);
            // RefreshItems makes the combo box query ToString again, so the open list shows the
            // indented text.
            _NameWithIndent = true;
            RefreshItems();
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            base.OnDropDownClosed(e);
            // The closed box goes back to the path or plain name.
            _NameWithIndent = false;
            RefreshItems();
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            // Selection changes made by FillList or SetSelection are handled by SetSelection
            // itself.
            if (_SuspendEvents > 0) return;

            UpdateSelection();

        }
        #endregion Overrides

        #region Support
        /// <summary>
        /// Builds a throwaway Item at level 0. Item.Equals compares only StateValue, so the combo
        /// box can match it against the listed entry. A null state selects the shared empty entry,
        /// which is only listed when AllowSelectNone is set.
        /// </summary>
        private void SetSelection(StateModelDefinitionState state)
        {
            _SuspendEvents++;
            if (state != null) SelectedItem = new Item(this, state, 0);
            else SelectedItem = _EmptyItem;
            // Reads back what actually got selected, so _SelectedState follows the list contents;
            // the suspend counter stops OnSelectedIndexChanged from repeating this.
            UpdateSelection();
            _SuspendEvents--;

        }

        private void UpdateSelection()
        {
            // The empty entry and no selection both map to a null state.
            var item = SelectedItem as StateComboBox.Item;
            var state = item != null ? item.State : null;
            if (_SelectedState != state)
            {
                _SelectedState = state;
                var handler = SelectedStateChanged;
                if (handler != null) handler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Rebuilds Items from scratch, with the optional empty entry first, then restores the
        /// previously selected state.
        /// </summary>
        private void FillList()
        {
            _SuspendEvents++;
            Items.Clear();
            if (_StateModelDefinition != null)
            {
                if (_AllowSelectNone) Items.Add(_EmptyItem);
                if (DiscreteStatesOnly)
                    AddItems(_StateModelDefinition.DiscreteStates, 0);
                else
                    AddItems(_StateModelDefinition.TopLevelStates, 0);
            }
            SetSelection(_SelectedState);
            _SuspendEvents--;
        }


        /// <summary>
        /// Copies and sorts each level by name, then recurses depth-first. For example, top states
        /// B and A, where A has substate A1, are listed as A (0), A1 (1), B (0).
        /// </summary>
        private void AddItems(IEnumerable<StateModelDefinitionState> states, int level)
        {
            List<StateModelDefinitionState> list = new List<StateModelDefinitionState>();
            list.AddRange(states);
            list.Sort(new CompareStates());
            foreach (var state in list)
            {
                // A state that fails either test is skipped together with its whole subtree,
                // because the recursion happens only inside this branch.
                if (state.ParentCount <= _MaxParents)
                {
                    if (!state.Deleted || WithDeleted)
                    {
                        Items.Add(new Item(this, state, level));
                        AddItems(state.SubStates, level + 1);
                    }
                }
            }
        }
        #endregion Support

        #region Helper classes
        class CompareStates : IComparer<StateModelDefinitionState>
        {
            #region IComparer<StateModelDefinitionState> Members

            public int Compare(StateModelDefinitionState x, StateModelDefinitionState y)
            {
                // Culture-sensitive string comparison of the names; a null Name on x would throw.
                return x.Name.CompareTo(y.Name);
            }

            #endregion
        }

        /// <summary>
        /// A list entry pairing a state with its depth; Parent gives ToString access to the owning
        /// box's display flags.
        /// </summary>
        class Item
        {
            public readonly StateComboBox Parent;
            public readonly int Level;
            public readonly StateModelDefinitionState State;

            public Item(StateComboBox parent, StateModelDefinitionState state, int level)
            {
                Parent = parent;
                State = state;
                Level = level;
            }

            /// <summary>
            /// Hash and equality use StateValue only, so entries for the same state at different
            /// levels are equal, which lets SetSelection match them.
            /// </summary>
            public override int GetHashCode()
            {
                return State.StateValue.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                if (!(obj is Item)) return false;
                Item rhs = (Item)obj;
                return State.StateValue.Equals(rhs.State.StateValue);
            }

            public override string ToString()
            {
                // Four spaces per level are cut from a fixed blank string; level 2 gives 8 spaces
                // before the name.
                if (Parent._NameWithIndent)
                    return "                                  ".Substring(0, Level * 4) + State.Name;
                else if (Parent._NameWithPath)
                    return State.FormatStateName();
                else
                    return State.Name;
            }
        }

        /// <summary>
        /// Entry for "no state"; it shows blank text, and because it is not an Item,
        /// UpdateSelection maps it to null.
        /// </summary>
        class EmptyItem
        {
            public override string ToString()
            {
                return "";
            }
        }
        #endregion Helper Classes
    }
}
