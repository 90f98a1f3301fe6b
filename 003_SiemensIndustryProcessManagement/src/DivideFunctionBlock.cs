/*
 * Computes a quotient from two numeric tag inputs on each evaluation and decides what to do when
 * the division yields infinity or NaN. Execute reads the pins, divides as double and checks the
 * private configuration object. The host reads and writes that object as a string through the
 * Configuration property, and the dialog in ShowConfiguration can replace it. ConfigurationClass
 * writes and reads its two settings in a fixed order, so Write and Read must stay in step.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
    [FunctionBlock(Name = "Divide")]
    [Category("Arithmetical")]
    public class DivideFunctionBlock : IFunctionBlock, IFunctionBlockConfiguration
    {
        #region Execution
        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue Dividend = null;

        [InputPin(InputType.TagSingle, TagUsage.Number)]
        public InputValue Divisor = null;

        [OutputPin(ScadaType.Double)]
        public OutputValue Quotient = null;

        public void Execute()
        {
            // Im Betrieb, aber noch nicht ausgeführt (das kann z.B. nach einem Neustart des Servers sein) -> Dann Funktionsbausteine noch nicht ausführen
            if (Dividend != null && Dividend.Value == null) return;
            if (Divisor != null && Divisor.Value == null) return;

            // Quotient is set to 0 before the state checks, so a bad tag state leaves the output
            // at 0 when the exception propagates.
            Quotient = new OutputValue(0);
            if (Dividend != null && (Dividend.TagState & TagState.Ok) != TagState.Ok) throw new ArgumentException("Tag State Invalid", "Dividend");
            if (Divisor != null && (Divisor.TagState & TagState.Ok) != TagState.Ok) throw new ArgumentException("Tag State Invalid", "Divisor");

            // An unwired pin counts as 1. Without a Divisor the quotient is just the dividend, and
            // without a Dividend it is 1/divisor, e.g. a divisor of 4 gives 0.25.
            double dDividend = (Dividend != null) ? Convert.ToDouble(Dividend.Value) : 1;
            double dDivisor = (Divisor != null) ? Convert.ToDouble(Divisor.Value) : 1;
            // Double division does not throw on zero: 5/0 gives Infinity and 0/0 gives NaN, and
            // the branches below handle both.
            double dQuotient = dDividend / dDivisor;
            if (_Configuration.WithDefaultValue)
            {
                // With the default value on, 5/0 yields DefaultValue (0 unless configured) instead
                // of Infinity.
                if ((Double.IsInfinity(dQuotient)) || (Double.IsNaN(dQuotient)))
                    dQuotient = _Configuration.DefaultValue;
            }
            else
            {
                if (Double.IsInfinity(dQuotient))
                    throw new ArithmeticException("Result is infinity");
                if (Double.IsNaN(dQuotient))
                    throw new ArithmeticException("Result is NaN");
            }
            Quotient = new OutputValue(dQuotient);
        }
        #endregion

        #region Icon
        public Icon Icon
        {
            get { return Resources.Divide; }
        }
        #endregion

        #region Configuration
        private ConfigurationClass _Configuration = new ConfigurationClass();

        public class ConfigurationClass
        {
            public bool WithDefaultValue = true;
            public double DefaultValue = 0;

            public void Write(FunctionBlockTools.StateWriter w)
            {
                w.WriteBool(WithDefaultValue);
                w.WriteDouble(DefaultValue);
            }

            public void Read(FunctionBlockTools.StateReader r)
            {
                WithDefaultValue = r.ReadBool();
                DefaultValue = r.ReadDouble();
            }

            public override string ToString()
            {
                FunctionBlockTools.StateWriter w = new FunctionBlockTools.StateWriter(1);
                Write(w);
                return w.ToString();
            }

            public static ConfigurationClass Parse(string s)
            {
                ConfigurationClass c = new ConfigurationClass();
                // An empty configuration string therefore means no default value, so a division by
                // zero throws, unlike a newly constructed block whose field default is true.
                c.WithDefaultValue = false;
                if (s.Length > 0)
                {
                    FunctionBlockTools.StateReader r = new FunctionBlockTools.StateReader(s);
                    c.Read(r);
                }
                return c;
            }
        }

        public string Configuration
        {
            get
            {
                return _Configuration.ToString();
            }
            set
            {
                _Configuration = ConfigurationClass.Parse(value);
            }
        }
        public bool ShowConfiguration(IWin32Window hwndParent)
        {
            bool xOK = false;
            using (DivideFunctionBlockConfiguration Dialog = new DivideFunctionBlockConfiguration())
            {
                // Round-tripping through ToString and Parse gives the dialog its own copy, so
                // cancelling leaves the live configuration untouched.
                Dialog.Configuration = ConfigurationClass.Parse(_Configuration.ToString());
                if (Dialog.ShowDialog(hwndParent) == DialogResult.OK)
                {
                    _Configuration = Dialog.Configuration;
                    xOK = true;
                }
            }
            return xOK;
        }
        #endregion
    }
}
