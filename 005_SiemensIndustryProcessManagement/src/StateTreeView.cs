/*
 * Shows a state model as a tree with three-state checkboxes and keeps the selection in a
 * dictionary keyed by StateValue. Code changes to the dictionary are pushed onto the tree by
 * clearing all checks and checking each selected node, whose subtree then follows. A user click
 * instead rebuilds the dictionary from the tree, recording only the highest fully checked node of
 * each branch. Filling, checking and expanding wait for the window handle; OnHandleCreated does
 * all three and opens the partially checked branches.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools
{
    public class StateTreeView : TriStateTreeView
    {
        #region Constructors
        public StateTreeView()
        {
            // The image order must match the Images enum: State at index 0 and StateGroup at index
            // 1.
            ImageList = new ImageList();
            ImageList.Images.Add(Resource.State);
            ImageList.Images.Add(Resource.StateGroup);
        }
        #endregion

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
                    if (IsHandleCreated)
                    {
                        FillTree();
                        SetSelection();
                    }
                }
            }
        
        }

        [System.ComponentModel.Category("State Model")]
        public IEnumerable<StateModelDefinitionState> SelectedStates
        {
            // A live view of the dictionary values, not a copy.
            get { return _SelectedStates.Values; }
        }

        [System.ComponentModel.Category("State Model")]
        public IEnumerable<ulong> SelectedStateValues
        {
            get
            {
                foreach (var kvp in _SelectedStates)
                    yield return kvp.Value.StateValue;
            }
        }


        public bool SetSelectedStateValue(ulong stateValue, bool selected)
        {
            // Requires a definition; an unknown value returns false and leaves the selection
            // unchanged.
            if (_StateModelDefinition == null) throw new ArgumentException();

            var state = _StateModelDefinition.StateByValue(stateValue);
            if (state == null) return false;
            SetSelectedState(state, selected);
            return true;
        }

        public void SetSelectedState(StateModelDefinitionState state, bool selected)
        {
            // Acts only when membership actually changes, so repeated calls do not re-apply the
            // checks.
            if (_SelectedStates.ContainsKey(state.StateValue) != selected)
            {
                if (selected) _SelectedStates[state.StateValue] = state;
                else _SelectedStates.Remove(state.StateValue);
                if (IsHandleCreated) SetSelection();
            }
        }

        public void ResetSelectedStates()
        {
            _SelectedStates.Clear();
            if (IsHandleCreated) SetSelection();
        }
        #endregion
        #region Overrides
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            FillTree();
            SetSelection();
            ExpandToChecked();
        }

        protected override void OnStateChangeClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnStateChangeClick(e);
            // Replaces the dictionary with the current checks. If group G and all its substates
            // are checked, only G is stored.
            _SelectedStates = GetSelection();
        }
        #endregion Overrides

        #region Support
        private StateModelDefinition _StateModelDefinition;
        private Dictionary<ulong, StateModelDefinitionState> _SelectedStates = new Dictionary<ulong, StateModelDefinitionState>();
        int _SuspendEvents;


        void FillTree()
        {
            _SuspendEvents++;
            // Rebuilding gives fresh, unchecked nodes; SetSelection must follow to restore the
            // checks.
            Nodes.Clear();
            if (_StateModelDefinition != null)
            {
                AddItems(_StateModelDefinition.TopLevelStates, Nodes);
            }
            _SuspendEvents--;
        }

        private void SetSelection()
        {
            // Unchecking each top node also clears its whole subtree through PropagateToChildren.
            foreach (StateNode node in Nodes)
                node.Checked = false;
            SetSelection(Nodes);
        }

        /// <summary>
        /// A checked node checks its subtree and updates its ancestors through TriStateTreeNode, so
        /// recursion stops at a selected node and only descends otherwise.
        /// </summary>
        private void SetSelection(TreeNodeCollection nodes)
        {
            foreach (StateNode node in nodes)
                if (_SelectedStates.ContainsKey(node.State.StateValue))
                    node.Checked = true;
                else
                    SetSelection(node.Nodes);
        }

        /// <summary>
        /// Adds every state in source order, with no sorting and no deleted or discrete filtering.
        /// </summary>
        private void AddItems(IEnumerable<StateModelDefinitionState> items, TreeNodeCollection nodes)
        {
            foreach (var item in items)
            {
                var node = new StateNode(item);
                nodes.Add(node);
                AddItems(item.SubStates, node.Nodes);
            }
        }
        private Dictionary<ulong, StateModelDefinitionState> GetSelection()
        {
            var res = new Dictionary<ulong, StateModelDefinitionState>();
            GetSelection(res, Nodes);
            return res;
        }

        private void GetSelection(Dictionary<ulong, StateModelDefinitionState> selection, TreeNodeCollection nodes)
        {
            foreach (StateNode node in nodes)
            {
                // Unchecked and Indeterminate nodes are both searched for checked descendants.
                switch (node.CheckState)
                {
                    case System.Windows.Forms.CheckState.Checked:
                        selection[node.State.StateValue] = node.State;
                        break;
                    default:
                        GetSelection(selection, node.Nodes);
                        break;
                }
            }
        }

        class StateNode : TriStateTreeNode
        {
            public readonly StateModelDefinitionState State;

            public StateNode(StateModelDefinitionState state)
            {
                State = state;
                this.Text = State.Name;
                // Discrete states get the State icon and the others the group icon; the selected
                // image is the same, so the icon stays put on selection.
                this.SelectedImageIndex = this.ImageIndex = (state.Discrete ? (int)Images.State : (int)Images.StateGroup);
            }

            /// <summary>
            /// Node equality and hashing depend only on StateValue.
            /// </summary>
            public override int GetHashCode()
            {
                return State.StateValue.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                if (!(obj is StateNode)) return false;
                StateNode rhs = (StateNode)obj;
                return State.StateValue.Equals(rhs.State.StateValue);
            }
        }
        /// <summary>
        /// Values are indices into the ImageList filled in the constructor.
        /// </summary>
        enum Images { State, StateGroup };
        #endregion Support
    }
}
