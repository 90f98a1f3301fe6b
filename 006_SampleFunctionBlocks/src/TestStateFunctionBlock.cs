using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using System.Drawing;

namespace SampleFunctionBlocks
{
    // the block must have a function block attribute with the blocks name
    // the name must be unique on the Server and within the .dll
    [FunctionBlock(Name = "Test State Value")]

    // The class implements the IfunctionBlock interface 
    // As the block does provide user configuration, we also implement the IFunctionBlockConfiguration interface
    public class TestStateFunctionBlock : IFunctionBlock, IFunctionBlockConfiguration
    {
        // input pins are declared with the InputPin attribute
        // inputs of type state value are declared using InputType.StateSingle
        // the fields have to be public and of type InputStateValue
        // The name of the field is used as the pin name 
        // Only   input pins of one specific type can be connected at the same time

        [InputPin(InputType.StateSingle)]
        public InputStateValue Input;

        // output pins are declared with the OutputPin attribute containing the ScadaType
        // only one output of each type can be connected at a time. 
        [OutputPin(OutputType.Single, ScadaType.Text8)]
        public OutputValue Text;

        // Function that are called on execution are determined by Name approach ( Configure, Notify, Initialize, Activate, Deactivate, Execute, ShowConfiguration
        void IFunctionBlock.Execute()
        {
            // The text is cleared first, so a missing input gives an empty string.
            Text = new OutputValue("");
            if (Input != null)
            {
                Text = new OutputValue(Input.StateModel.FormatStateName(Input.Value));
            }
        }

        // the icon can be provided (or not -- in this case the PMServer provides a default icon)
        Icon IFunctionBlock.Icon
        {
            get { return null; }
        }

        // If the function block implements IFunctionBlockConfiguration then the Configuration must be provided.
        // The configuration is saved persistent in the PMXml and on restart the previously configured Configuration must have been restored before
        // any Initialize or normal function is called
        // E.g. analog scaling and definition of output pins can be done within the ShowConfiguration
        public string Configuration
        {
            // Nothing is persisted, so the dialog below only shows the state model and changes no
            // settings.
            get { return ""; }
            set { /* do nothing for this sample*/ }
        }

        // If a .NET 4.0 client registers itself then the dialog for the block is coming into the game
        // When the client is connected and the user calls the ShowConfiguration method then PMServer calls the ShowConfiguration method of the block
        // that wants to implement this interface. The client provides its window handle as the parent of the modal ShowConfiguration. 
        // The block can use this information when showing a modal dialog to provide the blocks configuration to the user.
        // When the ShowConfiguration returns, the new Configuration is requested by PMServer and becomes persistent
        public bool ShowConfiguration(IWin32Window hwndParent)
        {
            using Form frm = new Form();

            TreeView tree = new TreeView();
            tree.Dock = DockStyle.Fill;
            frm.Controls.Add(tree);
            // Input must be connected before the dialog opens; its StateModel is read here without
            // a null check.
            AddNodes(tree.Nodes, Input.StateModel.TopLevelStates);
            tree.ExpandAll();
            // A double-click shows the details of the state stored in that node's Tag.
            tree.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(tree_NodeMouseDoubleClick);

            // show it modal
            frm.ShowDialog(hwndParent);
            return true;
        }

        private void tree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // The cast depends on AddNodes putting a StateModelDefinitionState into every node's
            // Tag.
            Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions.StateModelDefinitionState lState = (Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions.StateModelDefinitionState)e.Node.Tag;
            System.Text.StringBuilder lMessage = new System.Text.StringBuilder();
            lMessage.AppendFormat(@"Name: {0}", lState.Name);
            lMessage.AppendLine();
            lMessage.AppendFormat(@"Description: {0}", lState.Description);
            lMessage.AppendLine();
            lMessage.AppendFormat(@"StateID: {0}", lState.Id);
            lMessage.AppendLine();
            lMessage.AppendFormat(@"StateValue: {0}", lState.StateValue);
            lMessage.AppendLine();
            lMessage.AppendFormat(@"IsDeleted: {0}", lState.Deleted);
            lMessage.AppendLine();
            lMessage.AppendFormat(@"IsFallback: {0}", lState.Fallback);
            lMessage.AppendLine();

            lMessage.AppendFormat(@"Formatted StateValue: {0}", lState.FormatStateValue());
            lMessage.AppendLine();
            lMessage.AppendFormat(@"Formatted StateName: {0}", lState.FormatStateName());
            lMessage.AppendLine();

            lMessage.AppendFormat(@"Parent StateID: {0}", lState.ParentId);
            lMessage.AppendLine();
            lMessage.AppendFormat(@"Parent StateValue: {0}", lState.ParentStateValue);
            lMessage.AppendLine();

            // The parent name line is added only when a parent state exists, so top-level states
            // show no parent name.
            Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions.StateModelDefinitionState lParentState = lState.GetParentState();
            if (lParentState != null)
            {
                lMessage.AppendFormat(@"Parent State Name: {0}", lParentState.Name);
                lMessage.AppendLine();
            }
            MessageBox.Show((TreeView)sender, lMessage.ToString());

        }

        /// <summary>
        /// Builds the tree recursively, so the node depth matches the nesting of the state model.
        /// </summary>
        private void AddNodes(TreeNodeCollection nodes, System.Collections.Generic.IEnumerable<Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions.StateModelDefinitionState> states)
        {
            foreach (Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions.StateModelDefinitionState lDefinitionState in states)
            {
                TreeNode subnode = new TreeNode(lDefinitionState.Name);
                subnode.Tag = lDefinitionState;
                nodes.Add(subnode);
                AddNodes(subnode.Nodes, lDefinitionState.SubStates);
            }
        }
    }
}
