namespace SELVANO.SELVANOSuite.ExpressionLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Class which presents dataset that is works with expressions and script tasks.
/// </summary>
public class DataSet
{

    /// <summary>Column names.</summary>
    protected string[] columns;

    /// <summary>Actual data values in dataset</summary>
    protected List<DataSetRow> data;


    /// <summary>Constructor for dataset. Needs to have at least set of columns.</summary>
    /// <param name="columns">All the columns in the dataset.</param>
    public DataSet(string[] columns)
    {
        // The column array is kept by reference, not copied.
        this.columns = columns;
        this.data = new List<DataSetRow>();
    }


    /// <summary>Constructor for dataset. Needs to have at least set of columns.</summary>
    /// <param name="columns">All the columns in the dataset.</param>
    /// <param name="data">Data for all rows in the dataset.</param>
    public DataSet(string[] columns, List<DataSetRow> data)
    {
        this.columns = columns;
        // The row list is used as given. Rows in it keep the dataset they were built with, so
        // column lookups by name go through that dataset.
        this.data = data;
    }


    /// <summary>Gets the list of columns in the dataset.</summary>
    /// <returns>Column names in an array.</returns>
    public string[] getColumns()
    {
        return this.columns;
    }


    /// <summary>Gets the name of the column at the defined index.</summary>
    /// <param name="columnIndex">Index of the column. First column has index 0.</param>
    /// <returns>Name of the column.</returns>
    public string getColumnName(int columnIndex)
    {
        if(columnIndex < 0)
            throw new Exception("Tried to reference dataset column index " + columnIndex + " (first column is number 0)");
        // A negative index is caught above. This check catches an index past the end.
        if(!(this.columns.Length > columnIndex))
            throw new Exception("Dataset has " + this.columns.Length + " columns; tried to reference column " + columnIndex + " (first column is number 0)");
        return this.columns[columnIndex];
    }


    /// <summary>Gets the number of rows in the dataset.</summary>
    /// <returns>Number of rows in the dataset.</returns>
    public int rowsCount()
    {
        return this.data.Count;
    }


    /// <summary>Gets the number of columns in the dataset.</summary>
    /// <returns>Number of columns in the dataset.</returns>
    public int columnsCount()
    {
        return this.columns.Length;
    }


    /// <summary>Gets full row from defined row in the dataset.</summary>
    /// <param name="rowNumber">Index of the row. First row has index 0.</param>
    /// <returns>Dataset row.</returns>
    public DataSetRow getRow(int rowNumber)
    {
        if(rowNumber < 0)
            throw new Exception("Tried to reference dataset row index " + rowNumber + " (first row is number 0)");
        if(!(this.data.Count > rowNumber))
            throw new Exception("Dataset has " + this.data.Count + " rows; tried to reference row " + rowNumber + " (first row is number 0)");
        return this.data[rowNumber];
    }


    /// <summary>Adds a row to the dataset.</summary>
    /// <param name="data">Row of data. Array of objects</param>
    public void addRow(object[] data)
    {
        // The row is bound to this dataset, so lookups by column name use these columns. The
        // length of the values is not checked against the column count.
        DataSetRow row = new DataSetRow(data, this);
        this.data.Add(row);
    }


    /// <summary>Gets single dataset entry from the dataset. Column is defined by the column index.</summary>
    /// <param name="columnNumber">Index of the column. First column has index 0.</param>
    /// <param name="rowNumber">Index of the row. First row has index 0.</param>
    /// <returns>Value fond in the position.</returns>
    public object getCell(int columnNumber, int rowNumber)
    {
        return getRow(rowNumber).getCell(columnNumber);
    }

    /// <summary>Gets single dataset entry from the dataset. Column is defined by column name.</summary>
    /// <param name="columnName">Column name including XML namespace.</param>
    /// <param name="rowNumber">Index of the row. First row has index 0.</param>
    /// <returns>Value fond in the position.</returns>
    public object getCell(string columnName, int rowNumber)
    {
        return getRow(rowNumber).getCell(columnName);
    }


    /// <summary>Gets the index of the column with the defined name.</summary>
    /// <param name="columnName">Column name.</param>
    /// <returns>Index of the column in the dataset, or -1 if not found.</returns>
    public int getColumnNumber(string columnName)
    {
        for(int i = 0; i < columns.Length; i++) {
            // Names are compared exactly and case-sensitively. With duplicate names, the first
            // index wins.
            if(columns[i] == columnName)
                return i;
        }
        return -1;
    }


    /// <summary>Returns is this datasets has the same columns than other datatsets.</summary>
    /// <param name="other">Dataset to compare columns against. Underlying data values are not checked.</param>
    /// <returns>True if both datasets contains same columns in any order.</returns>
    public bool containsSameColumns(DataSet other)
    {
        // cannot have same columns if column counts are not same
        if(!(this.columnsCount() == other.columnsCount()))
            return false;

        // Duplicates are not counted. For example, columns [a,a,b] and [a,b,b] count as the same.
        List<string> otherColumns = new List<string>(other.columns);
        foreach(string column in this.columns) {
            if(!otherColumns.Contains(column))
                return false;
        }
        return true;
    }


    /// <summary>Reorders the values in the rows of the dataset to match the column order of another dataset.</summary>
    /// <param name="other">Dataset where order of columns is wanted.</param>
    /// <returns>Dataset with same columns and values, but columns are reordered.</returns>
    public DataSet reorderRows(DataSet other)
    {
        string[] otherColumns = other.getColumns();
        DataSet reordered = new DataSet(otherColumns);
        for(int i = 0; i < rowsCount(); i++) {
            object[] wantedRow = new object[otherColumns.Length];
            for(int j = 0; j < otherColumns.Length; j++) {
                // Maps each target column to its position here. This is a linear search, so the
                // cost is rows × columns².
                int number = this.getColumnNumber(otherColumns[j]);
                if(number == -1)
                    throw new Exception("Datasets don't contain same columns; dataset rows cannot be reordered");
                wantedRow[j] = this.getCell(number, i);
            }

            reordered.addRow(wantedRow);
        }
        return reordered;
    }


    /// <summary>Intersect with another dataset.</summary>
    /// <param name="other">Other dataset to intesect with.</param>
    /// <returns>Dataset with intersecting values. Returns columns of the dataset which this method is called.</returns>
    public DataSet intersect(DataSet other)
    {
        if(!this.containsSameColumns(other))
            throw new Exception("Datasets don't contain same columns; intersect is not possible");

        // The other dataset is reordered first, because row equality compares values position by
        // position.
        DataSet otherReordered = other.reorderRows(this);

        DataSet final = new DataSet(this.columns);
        // Enumerable.Intersect uses DataSetRow.GetHashCode and Equals. The result is distinct and
        // follows the order of this dataset.
        foreach(DataSetRow row in this.data.Intersect(otherReordered.data)) {
            row.copyRow(final);
        }
        return final;
    }


    /// <summary>Distinct values from the dataset.</summary>
    /// <returns>Dataset with distinct values. Out of duplicate rows the first one is used.</returns>
    public DataSet distinct()
    {
        DataSet final = new DataSet(this.columns);
        // Uses GetHashCode and Equals. The order of first occurrence is kept.
        foreach(DataSetRow row in this.data.Distinct()) {
            row.copyRow(final);
        }
        return final;
    }


    /// <summary>Copies dataset so that changing original does not change the copy.</summary>
    /// <returns>Copied dataset.</returns>
    public DataSet copy()
    {
        DataSet copy = new DataSet(this.getColumns());
        foreach(DataSetRow row in this.data) {
            // Only the arrays of values are copied. Objects referenced by the cells are shared.
            row.copyRow(copy);
        }
        return copy;
    }


    /// <summary>Return if dataset contains the defined row.</summary>
    /// <param name="other">Row to being checked against.</param>
    /// <returns>True if dataset contains the similar row as in other. False otherwise. See DataSetRow.Equals on how rows are checked to be same.</returns>
    public bool contains(DataSetRow other)
    {
        // Uses DataSetRow.Equals, which compares values, not references.
        return this.data.Contains(other);
    }


    /// <summary>Sort the records in the dataset.</summary>
    /// <param name="comparer">Comparer to with which rows are compared.</param>
    public void sort(DatasetComparer comparer)
    {
        // Sorts in place and is not stable, so rows that compare equal may change order.
        this.data.Sort(comparer);
    }


    /// <summary>Values of the defined row in a dictionary form. Column names are keys and row values are values.</summary>
    /// <param name="rowNumber">Defines which row should be presented as dictionary.</param>
    /// <returns>Dictionary with column names as keys and row values as values.</returns>
    public Dictionary<string, object> getRowAsDictionary(int rowNumber)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        for(int i = 0; i < columns.Length; i++) {
            // Throws on a duplicate column name, because Dictionary.Add rejects repeated keys.
            dict.Add(columns[i], getCell(i, rowNumber));
        }
        return dict;
    }


    /// <summary>String presentation of the DataSet object.</summary>
    /// <returns>String presentation of the DataSet object.</returns>
    public override string ToString()
    {
        return this.ToString(SELVANOWebServicesExtensionsContext.XML_DATEFORMAT);
    }

    /// <summary>String presentation of the DataSet object.</summary>
    /// <param name="dateFormat">Defines format string that is used when timestamps present in dataset are written to string presentation.</param>
    /// <returns>String presentation of the DataSet object.</returns>
    public string ToString(string dateFormat)
    {
        IList<string> rows = new List<string>();

        rows.Add(SELVANOWebServicesExtensionsContext.presentObjectAsString(this.columns, dateFormat));
        for(int i = 0; i < this.data.Count; i++) {
            rows.Add(SELVANOWebServicesExtensionsContext.presentObjectAsString(this.data[i], dateFormat));
        }

        // The first entry is the header, followed by one entry per row. All of them are wrapped in
        // double braces.
        return "{{" + String.Join(", ", rows.ToArray()) + "}}";
    }
}
