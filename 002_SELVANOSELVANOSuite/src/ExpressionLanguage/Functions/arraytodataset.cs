/*
 * Wraps an object array as a one-column dataset named by the second argument, with one row per
 * element in order. A null array gives null, an empty column name throws, and an empty array gives
 * a dataset with the column and no rows.
 */
using System;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System.ServiceModel;
using SELVANO.SELVANOSuite.SELVANOWebServices;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class arraytodataset : ExpressionFunctionBase
    {
        public arraytodataset(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, new string[] { "object[]", "string" }, false)
        {
        }
        public override object evaluate()
        {
            object[] inputArray = (object[])parameters[0];
            if (inputArray == null) return null;
            string columnName = (string)parameters[1];
            if (string.IsNullOrEmpty(columnName)) throw new Exception("Column name is not allowed to be empty in ArrayToDataset");
            DataSet result = new DataSet(new string[] { columnName });
            for (int i = 0; i < inputArray.Length; i++)
            {
                // Each element, null included, becomes the only cell of a new one-element row.
                object[] row = new object[1];
                row[0] = inputArray[i];
                result.addRow(row);
            }
            return result;
        }
    }
}
