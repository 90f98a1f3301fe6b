using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using System.Drawing;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockTools;
using System.Threading;

namespace SampleFunctionBlocks
{
    // the block must have a function block attribute with the blocks name
    // the name must be unique on the Server and within the .dll
    [FunctionBlock(Name = "Test State Queue")]

    // The class implements the IfunctionBlock interface 
    // As the block does provide user configuration, we also implement the IFunctionBlockConfiguration interface
    public class TestStateQueueFunctionBlock : IFunctionBlock, IFunctionBlockConfiguration
    {
        // Enter a list of state definition ids
        // Persist the ids.
        private List<UInt64> _SelectedStates = new List<UInt64>();

        // input pins are declared with the InputPin attribute
        // Only   input pins of one specific type can be connected at the same time
        [InputPin(InputType.StateQueue)]
        public InputStateQueue Input;


        // output pins are declared with the OutputPin attribute containing the ScadaType
        // only one output of each type can be connected at a time. 
        [OutputPin(OutputType.Single, ScadaType.Text8)]
        public OutputValue Text;

        // Function that are called on execution are determined by Name approach ( Configure, Notify, Initialize, Activate, Deactivate, Execute, ShowConfiguration
        public void Execute()
        {
            // some very time consuming stuff
            if (Input != null)
            {
                // Stands in for slow work and runs only when the input is connected.
                Thread.Sleep(1);
            }
        }

        // the icon can be provided (or not -- in this case the PMServer provides a default icon)
        public Icon Icon
        {
            get { return null; }
        }

        // If the function block implements IFunctionBlockConfiguration then the Configuration must be provided.
        // The configuration is saved persistent in the PMXml and on restart the previously configured Configuration must have been restored before
        // any Initialize or normal function is called
        // E.g. analog scaling and definition of output pins can be done within the ShowConfiguration
        public string Configuration
        {
            get
            {
                // The layout is the count first, then each id; the setter reads in the same order,
                // so both sides must change together.
                StateWriter writer = new StateWriter(1);
                writer.WriteInt32(_SelectedStates.Count);
                foreach (UInt64 lStateValue in _SelectedStates)
                {
                    writer.WriteUInt64(lStateValue);
                }
                return writer.ToString();
            }

            set
            {
                // A null or empty configuration gives an empty selection.
                _SelectedStates = new List<UInt64>();
                if (!string.IsNullOrEmpty(value))
                {
                    StateReader reader = new StateReader(value);
                    int numberofstatevalues = reader.ReadInt32();
                    for (int i = 0; i < numberofstatevalues; i++)
                    {
                        _SelectedStates.Add(reader.ReadUInt64());
                    }
                }
            }
        }

        // If a .NET 4.0 client registers itself then the dialog for the block is coming into the game
        // When the client is connected and the user calls the ShowConfiguration method then PMServer calls the ShowConfiguration method of the block
        // that wants to implement this interface. The client provides its window handle as the parent of the modal ShowConfiguration. 
        // The block can use this information when showing a modal dialog to provide the blocks configuration to the user.
        // When the ShowConfiguration returns, the new Configuration is requested by PMServer and becomes persistent
        public bool ShowConfiguration(IWin32Window hwndParent)
        {
            // Returns false without showing a dialog when there is no state model; Input itself is
            // assumed to be connected.
            if (Input.StateModel == null)
            {
                return false;
            }
            using Form frm = new Form();

            StateTreeView tree = new StateTreeView();
            tree.Dock = DockStyle.Fill;
            tree.StateModelDefinition = Input.StateModel;
            frm.Controls.Add(tree);

            // Restores the saved selection so the tree opens with the current configuration
            // ticked.
            foreach (UInt64 lStateValue in _SelectedStates)
            {
                tree.SetSelectedStateValue(lStateValue, true);
            }

            StateComboBox discretecombo = new StateComboBox();
            discretecombo.Dock = DockStyle.Top;
            discretecombo.StateModelDefinition = Input.StateModel;
            discretecombo.DiscreteStatesOnly = true;
            frm.Controls.Add(discretecombo);

            StateComboBox analogcombo = new StateComboBox();
            analogcombo.Dock = DockStyle.Top;
            analogcombo.StateModelDefinition = Input.StateModel;
            analogcombo.DiscreteStatesOnly = false;
            frm.Controls.Add(analogcombo);

            StateComboBox parentscombo = new StateComboBox();
            parentscombo.Dock = DockStyle.Top;
            parentscombo.StateModelDefinition = Input.StateModel;
            parentscombo.MaxParents = 1;
            frm.Controls.Add(parentscombo);

            // show it modal
            frm.ShowDialog(hwndParent);
            // The selection is always replaced with the tree's state after the dialog closes,
            // however it was closed; the combo boxes only display choices and are not saved.
            _SelectedStates = new List<UInt64>();
            _SelectedStates.AddRange(tree.SelectedStateValues);
            return true;
        }
    }
}
