/*
 * Imports measure values into a model from a dataset with five fixed columns. Every cell is
 * converted to an invariant-culture string, and the rows are sent in one
 * setSCMeasureValuesForModel call. If that call fails, "errormode" decides what happens. Mode 1
 * rethrows. Mode 2 only logs. Modes 3 and 4 resend the rows one by one, and mode 3 stops at the
 * first failing row while mode 4 collects the failures. A summary line is logged at the end.
 */
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.SELVANOWebServices;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace SELVANO.SELVANOSuite.ETLTaskWorkbench.IntegrationTasks
{
    public class importmeasurevaluestask : IntegrationTaskBase
    {

        /// <summary>
        /// This order fixes the index of each value in a row array: 0 measure, 1 scorecard, 2
        /// series, 3 period, 4 value. getImportLineDescription reads by these indexes.
        /// </summary>
        public static string[] DATASET_COLUMNS = new string[] { "measure", "scorecard", "series", "period", "value" };

        public importmeasurevaluestask(XElement configuration, IContextManager context, Dictionary<string, object> commonParameters) : base(configuration, context, commonParameters)
        {
        }

        public override void processTask()
        {
            // A missing dataset throws. A property that is not a DataSet throws in the getter.
            DataSet sourceDataSet = getOptionalPropertyAsDataSet("sourcedataset", null);
            if(sourceDataSet==null)
            {
                throw new Exception("Source dataset was empty ImportMeasureValues task");
            }
            foreach(string requiredColumn in DATASET_COLUMNS)
            {
                // Every column is checked before any web-service call, so a missing column sends
                // nothing.
                if (sourceDataSet.getColumnNumber(requiredColumn) == -1)
                {
                    throw new Exception("Column \"" + requiredColumn + "\" is not found in the source dataset");
                }
            }

            context.getLogger().writeLog("Found " + sourceDataSet.rowsCount() + " rows of source values", LogLevel.Verbose);

            // The property must exist and be a string, and it must not be empty.
            string measureslistModelId = getMandatoryPropertyAsString("modelid");
            if (string.IsNullOrEmpty(measureslistModelId))
            {
                throw new Exception("Model id must not be empty");
            }

            string options = getOptionalPropertyAsString("options", "");
            if (options == null)
                options = "";

            //Error mode 1 = fail as soon as the mass import fails
            //Error mode 2 = log the failure of the mass import and continue
            //Error mode 3 = if the mass import fails, import value by value and fail at the first value that fails
            //Error mode 4 = if the mass import fails, import value by value and log the values that fail
            string errormode = getOptionalPropertyAsString("errormode", "");
            // The comparison is exact. An absent property gives "" and therefore throws, so every
            // configuration must set errormode.
            if (errormode != "1" && errormode != "2" && errormode != "3" && errormode != "4")
            {
                throw new Exception("Error mode must be \"1\", \"2\", \"3\" or \"4\"");
            }


            // One string array per dataset row, each DATASET_COLUMNS.Length (five) entries long.
            string[][] values = new string[sourceDataSet.rowsCount()][];
            for (int i = 0; i < sourceDataSet.rowsCount(); i++)
            {
                values[i] = new string[DATASET_COLUMNS.Length];
                for (int j=0;j<DATASET_COLUMNS.Length;j++)
                {
                    object value = sourceDataSet.getCell(DATASET_COLUMNS[j], i);
                    // A null cell fails the type check too. Primitives are written in invariant
                    // culture, so 1.5 becomes "1.5" whatever the locale.
                    if (value == null || !(value is string || value.GetType().IsPrimitive))
                        throw new Exception("Cell value in source dataset is not string, int, double or boolean in column \"" + DATASET_COLUMNS[j] + "\" and row " + i + ")");
                    values[i][j] = Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }

            // Only mode 4 adds to this list, because mode 3 throws at its first failure.
            List<string> errors = new List<string>();
            try
            {
                // All rows go in one call, and the fallbacks below run only if it throws.
                context.getWebServicesClient().setSCMeasureValuesForModel(measureslistModelId, values, options);
            }
            catch (Exception e1)
            {
                if (errormode == "1")
                {
                    throw new Exception("Mass import failed in ImportMeasureValues task (errormode 1)", e1);
                }
                // Mode 2 does no row-by-row retry, so the task continues past the failed import.
                if (errormode == "2")
                {
                    context.getLogger().writeLog("Mass import failed in ImportMeasureValues task (errormode 2)", LogLevel.Information);
                }
                else
                {
                    // Modes 3 and 4 resend each row alone as a one-row array. In mode 3, rows
                    // before the failing one have already been sent.
                    for (int i = 0; i < values.Length; i++)
                    {
                        string[][] singleValue = new string[1][];
                        singleValue[0] = values[i];
                        try
                        {
                            context.getWebServicesClient().setSCMeasureValuesForModel(measureslistModelId, singleValue, options);
                        }
                        catch (Exception e2)
                        {
                            if (errormode == "3")
                            {
                                throw new Exception("Value-by-value import failed in row " + i + " in ImportMeasureValues task (errormode 3) (" + getImportLineDescription(singleValue[0],i) + ")", e2);
                            }
                            errors.Add(getImportLineDescription(singleValue[0],i));
                        }
                    }
                }
            }

            // Logged at Information level, and it lists the descriptions of the failed rows when
            // there are any.
            context.getLogger().writeLog("Measure values imported (errormode " + errormode + ") " + (errors.Count>0 ? "with following errors: " + string.Join(", ",errors) : "without errors"), LogLevel.Information);
        }

        private static string getImportLineDescription (string[] line, int rowNumber)
        {
            // Scorecard is printed before measure, unlike the column order. For example, row 2
            // ["M1","S1","Actual","P1","1.5"] gives "[row:2, scorecard:S1, measure:M1,
            // series:Actual, period:P1, value:1.5]".
            return "[row:" + rowNumber + ", scorecard:" + line[1] + ", measure:" + line[0] + ", series:" + line[2] + ", period:" + line[3] + ", value:" + line[4] + "]";
        }

    }
}
