using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /// <summary>
    /// Trim function
    /// </summary>
    public class trim : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public trim(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 1, new string[] { "string", "string[]" }, false) { }

        /// <summary>
        /// Implementation of the function
        /// </summary>
        /// <returns>Value returned by the function</returns>
        public override object evaluate()
        {
            string instr = (string)parameters[0];
            // A null or empty input is returned unchanged.
            if (String.IsNullOrEmpty(instr)) return instr;

            string[] removeseq = (string[])parameters[1];
            // Without sequences the standard whitespace trim is used.
            if (removeseq == null) 
                return instr.Trim();

            // Repeats until a full pass removes nothing, so repeated or mixed sequences are all
            // stripped: "--ab-" with "-" gives "ab".
            while (true)
            {
                bool strchange = false;
                // Within one pass each sequence is tested once at the start and once at the end,
                // in array order; empty entries are skipped so the loop always ends.
                for (int i = 0; i < removeseq.Length; i++)
                    if (!String.IsNullOrEmpty(removeseq[i]) && instr.StartsWith(removeseq[i]))
                    {
                        instr = instr.Substring(removeseq[i].Length);
                        strchange = true;
                    }
                for (int i = 0; i < removeseq.Length; i++)
                    if (!String.IsNullOrEmpty(removeseq[i]) && instr.EndsWith(removeseq[i]))
                    {
                        instr = instr.Substring(0, instr.Length - removeseq[i].Length);
                        strchange = true;
                    }
                if (strchange) continue;
                else break;
            }
            return instr;
        }
    }

    public class union : ExpressionFunctionBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="args">Expression function argument parser object</param>
        /// <param name="context">Context manager object</param>
        /// <param name="contextArguments">Arguments from the context this function is called from (can be null)</param>
        public union(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments) : base(args, context, contextArguments, 2, new string[] { "DataSet", "DataSet" }, false) { }

        /// <summary>
        /// Implementation of the function
        /// </summary>
        /// <returns>Value returned by the function</returns>
        public override object evaluate()
        {
            DataSet dataset1 = (DataSet)parameters[0];
            DataSet dataset2 = (DataSet)parameters[1];
            // If either side is null the other one is returned unchanged.
            if (dataset1 == null) return dataset2;
            if (dataset2 == null) return dataset1;

            // Both datasets must have the same columns, otherwise this throws.
            if (!dataset1.containsSameColumns(dataset2)) throw new Exception("Datasets don't contain same columns; union is not possible");

            // Rows of the first dataset come first, then those of the second; duplicates are kept.
            DataSet res = new DataSet(dataset1.getColumns());
            for (int i = 0 ; i < dataset1.rowsCount() ; i++)
            {
                dataset1.getRow(i).copyRow(res);
            }
            // The second dataset's columns may be in another order, so its rows are reordered first.
            DataSet dataset2Reordered = dataset2.reorderRows(dataset1);
            for (int i = 0; i < dataset2Reordered.rowsCount(); i++)
            {
                dataset2Reordered.getRow(i).copyRow(res);
            }

            return res;
        }
    }
}
