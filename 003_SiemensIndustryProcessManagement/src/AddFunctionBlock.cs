/*
 * Adds all numeric tag inputs into a double Result when executed. It throws if no inputs are set
 * or any tag lacks the Ok state.
 */
using System;
using System.ComponentModel;
using Siemens.Industry.ProcessManagement.PMServer.Evaluation.FunctionBlockDefinitions;

namespace Siemens.Industry.ProcessManagement.PMServer.Evaluation.DefaultFunctionBlocks
{
  [FunctionBlock(Name = "Add")]
  [Category("Arithmetical")]
  public class AddFunctionBlock : IFunctionBlock
  {
    [InputPin(InputType.TagMulti, TagUsage.Number)]
    public InputValue[] Summand;
    [OutputPin(ScadaType.Double)]
    public OutputValue Result;

    public void Execute()
    {
      if (Summand == null)
        throw new ArgumentException("No Input set", "Summand");

      // A single null value skips the whole calculation and leaves Result as it was.
      foreach (InputValue value in Summand)
        if (value.Value == null)
          return;

      // Reset first, so a tag-state failure below leaves 0 rather than an earlier sum.
      Result = new OutputValue(0);

      double sum = 0;
      foreach (InputValue value in Summand)
      {
        // Every tag needs the Ok flag. One invalid tag fails the whole sum.
        if ((value.TagState & TagState.Ok) != TagState.Ok)
        {
          throw new ArgumentException("Tag State Invalid", "Summand");
        }

        // For example, inputs 2 and 3.5 give 5.5.
        sum = sum + Convert.ToDouble(value.Value);
      }

      Result = new OutputValue(sum);
    }

    /// <summary>
    /// Icon der Function
    /// </summary>
    public System.Drawing.Icon Icon
    {
      get
      {
        return Resources.Sum;
      }
    }
  };
}
