/*
 * A TreeView whose nodes carry a three-way check state, drawn from checkbox images in
 * StateImageList. Clicking a node's state image toggles Checked on a TriStateTreeNode. That pushes
 * the new state onto all TriStateTreeNode descendants and recomputes each ancestor from its direct
 * children, and OnStateChangeClick then raises StateChangeClick. DetermineStates recomputes the
 * tree bottom-up, and ExpandToChecked opens only Indeterminate branches. Nodes of other types are
 * skipped by every walk.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools
{
    public class TriStateTreeView : TreeView
    {
        /// <summary>
        /// Values are StateImageList indices, so the constructor must add images in this order.
        /// </summary>
        internal enum Icon { Unchecked, Checked, Mixed }

        #region Constructors
        public TriStateTreeView()
        {
            StateImageList = new ImageList();
            StateImageList.Images.Add(CreateCheckBoxImage(CheckBoxState.UncheckedNormal));
            StateImageList.Images.Add(CreateCheckBoxImage(CheckBoxState.CheckedNormal));
            StateImageList.Images.Add(CreateCheckBoxImage(CheckBoxState.MixedNormal));
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Each top-level node recurses down first, so every node is computed from children that
        /// are already up to date.
        /// </summary>
        public void DetermineStates()
        {
            foreach (TreeNode node in Nodes)
            {
                TriStateTreeNode tristateNode = node as TriStateTreeNode;
                if (tristateNode != null)
                    tristateNode.DetermineState(true);
            }
        }

        public void ExpandToChecked()
        {
            ExpandToChecked(Nodes);
        }
        /// <summary>
        /// Expands only Indeterminate nodes and their Indeterminate descendants. With a mixed root
        /// and a fully checked child, the root opens and the child stays collapsed.
        /// </summary>
        public void ExpandToChecked(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                TriStateTreeNode tristateNode = node as TriStateTreeNode;
                if (tristateNode != null && tristateNode.CheckState == CheckState.Indeterminate)
                {
                    tristateNode.Expand();
                    this.ExpandToChecked(tristateNode.Nodes);
                }
            }
        }
        #endregion Methods

        #region Support

        public event TreeNodeMouseClickEventHandler StateChangeClick;
        /// <summary>
        /// Draws a 16 by 16 ARGB checkbox at offset (1,1) using the current visual style.
        /// </summary>
        private Image CreateCheckBoxImage(CheckBoxState state)
        {
            Bitmap bitmap = new Bitmap(16, 16, PixelFormat.Format32bppArgb);

            using (Graphics gfx = Graphics.FromImage(bitmap))
            {
                CheckBoxRenderer.DrawCheckBox(gfx, new Point(1, 1), state);
            }
            return bitmap;
        }

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            TriStateTreeNode node = e.Node as TriStateTreeNode;
            if (node != null)
            {
                // Only a hit on the checkbox image toggles; clicks on the text or the expander do
                // not.
                TreeViewHitTestInfo hit = this.HitTest(e.Location);
                if ((hit.Location & TreeViewHitTestLocations.StateImage) == TreeViewHitTestLocations.StateImage)
                {
                    // Checked reads false for an Indeterminate node, so clicking a mixed node
                    // checks it fully.
                    node.Checked = !node.Checked;
                    OnStateChangeClick(e);
                }
            }
        }

        /// <summary>
        /// Runs after the toggle has finished propagating; StateTreeView overrides it to reread the
        /// checks.
        /// </summary>
        protected virtual void OnStateChangeClick(TreeNodeMouseClickEventArgs e)
        {
            if (StateChangeClick != null)
                StateChangeClick(this, e);
        }
        #endregion Support
    }

    public class TriStateTreeNode : TreeNode
    {
        #region Fields
        /// <summary>
        /// Backs the Checked property declared below, which hides TreeNode.Checked. Code that holds
        /// the node as a plain TreeNode reaches the base property and bypasses this state.
        /// </summary>
        CheckState _CheckState; 
        #endregion Fields
        #region Constructors
        public TriStateTreeNode()
        {
            // Starts Unchecked with the matching image already set.
            SetCheckState(CheckState.Unchecked);
        }
        #endregion Constructors
        #region Properties
        public CheckState CheckState
        {
            get { return _CheckState; }
        }

        public bool Checked
        {
            get { return _CheckState == CheckState.Checked; }
            set
            {
                // The setter can only produce Checked or Unchecked; Indeterminate only comes from
                // DetermineState.
                CheckState checkState = value ? CheckState.Checked : CheckState.Unchecked;
                if (checkState != this._CheckState)
                {
                    this.SetCheckState(checkState);
                    // Descendants are set without their own upward passes, then one upward pass
                    // from this node fixes the ancestors.
                    this.PropagateToChildren();
                    this.PropagateToParents();
                }
            }
        } 
        #endregion Properties

        #region Support

        /// <summary>
        /// Keeps StateImageIndex in step with the state; any other value shows no image.
        /// </summary>
        private void SetCheckState(CheckState checkState)
        {
            this._CheckState = checkState;
            switch (this._CheckState)
            {
                case CheckState.Checked:
                    this.StateImageIndex = (int)TriStateTreeView.Icon.Checked;
                    break;
                case CheckState.Indeterminate:
                    this.StateImageIndex = (int)TriStateTreeView.Icon.Mixed;
                    break;
                case CheckState.Unchecked:
                    this.StateImageIndex = (int)TriStateTreeView.Icon.Unchecked;
                    break;
                default:
                    this.StateImageIndex = -1;
                    break;
            }
        }

        /// <summary>
        /// Counts direct TriStateTreeNode children. With 3 children, 2 checked gives Indeterminate,
        /// 3 checked gives Checked, and none checked or mixed gives Unchecked. A node without such
        /// children ends Unchecked.
        /// </summary>
        internal void DetermineState(bool recursiveDown)
        {
            int count = 0, checkedItem = 0, indeterminate = 0;

            foreach (TreeNode child in Nodes)
            {
                TriStateTreeNode node = child as TriStateTreeNode;
                if (node != null)
                {
                    if (recursiveDown) node.DetermineState(true);
                    count++;
                    switch (node.CheckState)
                    {
                        case CheckState.Checked:
                            checkedItem++;
                            break;
                        case CheckState.Indeterminate:
                            indeterminate++;
                            break;
                    }
                }
            }
            CheckState checkState = CheckState.Unchecked;
            if (checkedItem > 0 || indeterminate > 0)
            {
                if (count == checkedItem)
                    checkState = CheckState.Checked;
                else checkState = CheckState.Indeterminate;
            }
            if (checkState != this._CheckState)
                this.SetCheckState(checkState);
        }

        /// <summary>
        /// Walks up to the root, recomputing each parent from its direct children only, since its
        /// siblings are already consistent.
        /// </summary>
        private void PropagateToParents()
        {
            TriStateTreeNode parent = this.Parent as TriStateTreeNode;
            if (parent != null)
            {
                parent.DetermineState(false);
                parent.PropagateToParents();
            }
        }
        private void PropagateToChildren()
        {
            // A mixed state has nothing to push down, so the children keep their own states.
            if (this._CheckState == CheckState.Indeterminate)
                return;

            foreach (TreeNode child in Nodes)
            {
                TriStateTreeNode node = child as TriStateTreeNode;
                if (node != null)
                {
                    // SetCheckState is used instead of Checked so that each descendant does not
                    // start its own upward pass.
                    node.SetCheckState(this._CheckState);
                    node.PropagateToChildren();
                }
            }
        } 
        #endregion Support
    }
}
