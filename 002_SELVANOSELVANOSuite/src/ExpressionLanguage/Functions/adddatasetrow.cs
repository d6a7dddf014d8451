/*
 * Appends one row to the given dataset, taking every argument after the dataset as a cell value in
 * order. It returns that same dataset instance, changed in place.
 */
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using SELVANO.SELVANOSuite.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class adddatasetrow : ExpressionFunctionBase
    {
        public adddatasetrow(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, new string[] { "dataset", "object" }, false)
        {
        }
        public override object evaluate()
        {
            DataSet dataSet = (DataSet)parameters[0];
            // The row length is the argument count minus one, so a dataset plus values x and y
            // gives the row [x, y].
            object[] row = new object[parameters.Length - 1];
            for (int i = 1; i < parameters.Length; i++)
            {
                row[i - 1] = parameters[i];
            }
            dataSet.addRow(row);
            return dataSet;
        }
    }

}
