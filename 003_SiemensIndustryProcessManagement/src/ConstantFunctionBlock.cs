/*
 * Two blocks hold a configured constant and emit it on every run: one a number, the other a text.
 * The Configuration string stores the constant between sessions. ShowConfiguration edits it
 * through a dialog and changes nothing on Cancel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    [Category("Constant")]
    [FunctionBlock(Name = "Constant Number")]
    public class ConstantNumberFunctionBlock : IFunctionBlock, IFunctionBlockConfiguration
    {
        [OutputPin(ScadaType.Double)]
        public OutputValue DoubleOutput;

        [OutputPin(ScadaType.DWord)]
        public OutputValue DWordOutput;

        public double _ConstantNumber;

        public void Execute()
        {
            DoubleOutput = new OutputValue(_ConstantNumber);
            // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5 gives 2 and
            // 3.5 gives 4. Values outside the Int32 range throw OverflowException.
            DWordOutput = new OutputValue(System.Convert.ToInt32(_ConstantNumber));
        }

        public Icon Icon
        {
            get { return Resources.Constant; }
        }

        public string Configuration 
        {
            get
            {
                // Invariant culture keeps the decimal separator as '.', so a value such as 1.5
                // saved under one locale reads back the same under another.
                return _ConstantNumber.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            set
            {
                // Throws FormatException for text that is not a number, and the old constant stays
                // in place.
                _ConstantNumber = Double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public bool ShowConfiguration(System.Windows.Forms.IWin32Window hwndParent)
        {
            using ConstantNumberConfigurationDlg dlg = new ConstantNumberConfigurationDlg();

            dlg.ConstantNumber = _ConstantNumber;

            // Any dialog result other than Cancel counts as accepted and copies the dialog's value
            // back.
            if (dlg.ShowDialog(hwndParent) == System.Windows.Forms.DialogResult.Cancel)
                return false;

            _ConstantNumber = dlg.ConstantNumber;
            return true;
        }
    }


    [Category("Constant")]
    [FunctionBlock(Name = "Constant Text")]
    public class ConstantTextFunctionBlock : IFunctionBlock, IFunctionBlockConfiguration
    {
        [OutputPin(ScadaType.Text8)]
        public OutputValue Output;

        public string _ConstantText = "";

        public void Execute()
        {
            Output = new OutputValue(_ConstantText);
        }

        public Icon Icon
        {
            get { return Resources.Constant; }
        }

        public string Configuration
        {
            get
            {
                return _ConstantText;
            }

            set
            {
                // The text is stored as given, with no parsing, so Configuration returns exactly
                // what was set.
                _ConstantText = value;
            }
        }

        public bool ShowConfiguration(System.Windows.Forms.IWin32Window hwndParent)
        {
            using ConstantTextConfigurationDlg dlg = new ConstantTextConfigurationDlg();

            dlg.ConstantText = _ConstantText;

            if (dlg.ShowDialog(hwndParent) == System.Windows.Forms.DialogResult.Cancel)
                return false;

            _ConstantText = dlg.ConstantText;
            return true;
        }
    }
}
