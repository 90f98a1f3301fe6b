using System.Windows.Forms;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;
using System.Drawing;

namespace SampleFunctionBlocks
{
    // the block must have a function block attribute with the blocks name
    // the name must be unique on the Server and within the .dll
    [FunctionBlock(Name = "Sample Trace")]

    public class SampleTraceFunctionBlock : IFunctionBlock, IFunctionBlockTrace
    {
        #region IFunctionBlock

        // Function that are called on execution are determined by Name approach ( Configure, Notify, Initialize, Activate, Deactivate, Execute, ShowConfiguration
        void IFunctionBlock.Execute()
        {
            // Throws if no tracer has been set, because _Tracer is used without a null check.
            _Tracer.WriteLine(@"Execute called");
        }

        // the icon can be provided (or not -- in this case the PMServer provides a default icon)
        Icon IFunctionBlock.Icon
        {
            get { return null; }
        }

        #endregion IFunctionBlock

        #region IFunctionBlockTrace

        private IFunctionBlockTracer _Tracer;

        /// <summary>
        /// The server assigns the tracer through this property; the block only keeps the reference.
        /// </summary>
        public IFunctionBlockTracer Tracer
        {
            get
            {
                return _Tracer;
            }
            set
            {
                _Tracer = value;
            }
        }

        #endregion IFunctionBlockTrace
    }
}
