/*
 * Pivots a DataSet. Each input row is bound column-by-name and evaluated for a row key, a column
 * key and a cell value, and addValue files the value under that column and row in the instance
 * fields. The output has a first column named by the sixth argument, then one column per distinct
 * column key in sorted order, with rows sorted by key. Each cell is the grouping expression
 * evaluated with "value" bound to the collected list, or null where nothing was collected.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    public class matrix : ExpressionFunctionBase
    {
    	/// <summary>
    	/// Collected values keyed by column key, then row key; evaluate's local DataSet named data
    	/// hides this field, so it is reached through this.data.
    	/// </summary>
    	Dictionary<string, Dictionary<string, List<object>>> data = new Dictionary<string, Dictionary<string, List<object>>>();
    	/// <summary>
    	/// Distinct row keys in first-seen order; sorted before output.
    	/// </summary>
    	List<string> rows = new List<string>();

        public matrix(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments): 
            base(args, context, contextArguments, 5, new string[]{"dataset", "string", "string", "string", "string", "string"}, false)
        {
        }

        public override object evaluate()
        {
        	DataSet data = (DataSet)parameters[0];
			if (data == null)
				return null;
			
			string rowExpression = (string)parameters[1];
        	if (string.IsNullOrEmpty(rowExpression))
        		throw new Exception("Row expression is not allowed to be empty in Matrix");
			string colExpression = (string)parameters[2];
			if (string.IsNullOrEmpty(colExpression))
        		throw new Exception("Column expression is not allowed to be empty in Matrix");
			string valExpression = (string)parameters[3];
			if (string.IsNullOrEmpty(valExpression))
        		throw new Exception("Value expression is not allowed to be empty in Matrix");
			string groupExpression = (string)parameters[4];
			if (string.IsNullOrEmpty(groupExpression))
        		throw new Exception("Grouping expression is not allowed to be empty in Matrix");
			string rowName = (string)parameters[5];
			if (string.IsNullOrEmpty(rowName))
        		throw new Exception("Row column name is not allowed to be empty in Matrix");
			
			for (int i = 0; i < data.rowsCount(); i ++)
			{
				object[] rowdata = data.getRow(i).getData();
				Dictionary<string, object> args = new Dictionary<string, object>();
				for (int j = 0; j < rowdata.Length; j ++)
				{
					// Every input column becomes an expression argument under its column name.
					args.Add(data.getColumnName(j), rowdata[j]);
				}
				
				object rowval = context.getExpressionEngine().evaluateExpressionAsObject(rowExpression, args);
				// A null key becomes "", so such rows group under an empty row or column key; any
				// non-string key throws.
				if (rowval == null)
					rowval = "";
				if (!(rowval is string))
					throw new Exception("Row expression \"" + rowExpression + "\" was not evaluated to string");
				object colval = context.getExpressionEngine().evaluateExpressionAsObject(colExpression, args);
				if (colval == null)
					colval = "";
				if (!(colval is string))
					throw new Exception("Column expression \"" + colExpression + "\" was not evaluated to string");
				object cellval = context.getExpressionEngine().evaluateExpressionAsObject(valExpression, args);
				
				addValue((string)rowval, (string)colval, cellval);
			}
			
			// The row-name column is the first output column, so it must not share a name with a
			// column key.
			if (this.data.ContainsKey(rowName))
				throw new Exception("Matrics already contains a column with name \"" + rowName + "\". Use different row column name.");
			
			List<string> dataColumnNames = new List<string>();
			foreach (string key in this.data.Keys) {
				dataColumnNames.Add(key);
			}
			// Column keys and, below, row keys are sorted with the default string comparison,
			// independent of input order.
			dataColumnNames.Sort();
			dataColumnNames.Insert(0, rowName);
			
			rows.Sort();
			
			DataSet resultData = new DataSet(dataColumnNames.ToArray());
			for (int i = 0; i < rows.Count; i++)
			{
				object[] rowData = new object[dataColumnNames.Count];
				rowData[0] = rows[i];
				for (int j = 1; j < dataColumnNames.Count; j++)
				{
					Dictionary<string, object> args = new Dictionary<string, object>();
					object[] dat = null;
					if (this.data.ContainsKey(dataColumnNames[j]) && this.data[dataColumnNames[j]].ContainsKey(rows[i]))
					{
						List<object> dataList = this.data[dataColumnNames[j]][rows[i]];
						if (dataList != null)
						{
							dat = dataList.ToArray();
						}
					}
					args.Add("value", dat);
					// E.g. a grouping expression that sums value receives the list of every cell
					// value for this row and column; cells that received nothing pass null.
					rowData[j] = context.getExpressionEngine().evaluateExpressionAsObject(groupExpression, args);
				}
				resultData.addRow(rowData);
			}
			
			return resultData;
        }

        /// <summary>
        /// Creates the column and row buckets on first use and appends, so repeated row and column
        /// pairs accumulate several values.
        /// </summary>
        private void addValue(string row, string column, object value)
        {
			if (!this.data.ContainsKey(column))
        		this.data.Add(column, new Dictionary<string, List<object>>());
			if (!this.data[column].ContainsKey(row))
				this.data[column].Add(row, new List<object>());
			this.data[column][row].Add(value);
			if (!rows.Contains(row))
				rows.Add(row);
        }
    }
}
