/*
 * Sorts an object array into a new array. It can pull values listed in a second priority array to
 * the front in priority order, with the remaining values sorted after them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class arraysort : ExpressionFunctionBase
    {
        public arraysort(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 1, new string[] { "object[]", "object[]" }, false)
        {
        }
        public override object evaluate()
        {
            object[] initialList = (object[])parameters[0];
            // A null or empty input is returned as the same instance, and the priority argument is
            // not read.
            if (initialList == null || initialList.Length == 0) return initialList;
            object[] priorityArray = (object[])parameters[1];
            if (priorityArray == null)
            {
                List<object> sortReadyArray = new List<object>(initialList);
                // List.Sort uses the default comparer, so the elements must be comparable with one
                // another.
                sortReadyArray.Sort();
                return sortReadyArray.ToArray();
            }
            else
            {
                List<object> sortReadyArray = new List<object>(initialList);
                List<object> resultArray = new List<object>();
                for (int i = 0; i < priorityArray.Length; i++)
                {
                    while (true)
                    {
                        // Each priority value moves all of its copies, matched by Equals. For
                        // example, [3, 1, 2, 3] with priority [3] gives [3, 3, 1, 2]. A repeated
                        // or absent priority value adds nothing.
                        if (sortReadyArray.Contains(priorityArray[i]))
                        {
                            sortReadyArray.Remove(priorityArray[i]);
                            resultArray.Add(priorityArray[i]);
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                sortReadyArray.Sort();
                foreach (object val in sortReadyArray) resultArray.Add(val);
                return resultArray.ToArray();
            }
        }
    }

}
