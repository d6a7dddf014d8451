namespace SELVANO.SELVANOSuite.ExpressionLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Class which presents row in dataset. You may get values of the row with column index or column name.
/// </summary>
public class DataSetRow : IComparable<DataSetRow>, IEquatable<DataSetRow>
{

    private object[] data;
    /// <summary>
    /// Column names are looked up through the owning dataset, so a row depends on that dataset for
    /// name-based access.
    /// </summary>
    private DataSet dataset;



    /// <summary>Constructor for dataset row.</summary>
    /// <param name="data">Row data of the dataset</param>
    /// <param name="dataset">Dataset which contains row record and where other records are found</param>
    public DataSetRow(object[] data, DataSet dataset)
    {
        this.data = data;
        this.dataset = dataset;
    }


    /// <summary>Gets value of the cell which's index is defined.</summary>
    /// <param name="columnIndex">Index of the column. First column has index 0.</param>
    /// <returns>Value of the cell.</returns>
    public object getCell(int columnIndex) 
    {
        if(columnIndex < 0)
            throw new Exception("Tried to reference dataset column " + columnIndex + "(first column is number 0)");
        if(!(data.Length > columnIndex))
            throw new Exception("Dataset row has " + data.Length + " columns; tried to reference column " + columnIndex + " (first column is number 0)");
        return data[columnIndex];
    }

    /// <summary>Gets value of the cell which's column name is defined.</summary>
    /// <param name="columnName">Name of the column.</param>
    /// <returns>Value of the cell.</returns>
    public object getCell(string columnName)
    {
        int columnNumber = this.dataset.getColumnNumber(columnName);
        if(columnNumber == -1)
            throw new Exception("Column name \"" + columnName + "\" was not found.");

        return getCell(columnNumber);
    }


    /// <summary>Gives all hte data values as a data row. I.e. values joined to an array.</summary>
    /// <returns>All data in the data row.</returns>
    public object[] getData()
    {
        return this.data;
    }


    /// <summary>Returns number of columns in the dataset</summary>
    /// <returns>Number of columns</returns>
    public int numberOfColumns()
    {
        return this.dataset.columnsCount();
    }


    /// <summary>Get column name at defined position.</summary>
    /// <param name="index">Index to the column. First column has index 0.</param>
    /// <returns>Name of the column.</returns>
    public string getColumnName(int index)
    {
        return dataset.getColumnName(index);
    }
    

    /// <summary>Gets column number (index) from the dataset.</summary>
    /// <param name="columnName">Name of the column.</param>
    /// <returns>Index to the column. First column is 0.</returns>
    public int getColumnNumber(string columnName)
    {
        return this.dataset.getColumnNumber(columnName);
    }


    /// <summary>Compares if rows are same in two different datasets.</summary>
    /// <param name="other">Compare to this row</param>
    /// <returns>True if both rows have same data in same positions. False otherwise.</returns>
    public bool Equals(DataSetRow other)
    {
        // Rows of different lengths are never equal.
        if(other == null || data.Length != other.data.Length)
            return false;
        else {
            for(int i = 0; i < this.data.Length; i++) {
                // Equality uses compareObjects, but GetHashCode uses each value's own hash. Values
                // that compare equal must hash equally for Intersect and Distinct to work.
                if(SELVANOWebServicesExtensionsContext.compareObjects(this.data[i], other.data[i]) != 0)
                    return false;
            }
            return true;
        }
    }


    /// <summary>Gets hash code of the dataset row.</summary>
    /// <returns>Hash code of the dataset row.</returns>
    public override int GetHashCode()
    {
        // XOR ignores order, so [1,2] and [2,1] get the same hash. Equal pairs cancel out, so
        // [x,x] hashes to 0. Null cells add nothing.
        int hash = 0;
        for(int i = 0; i < this.data.Length; i++) {
            if(data[i] != null) {
                hash ^= data[i].GetHashCode();
            }
        }
        return hash;
    }


    /// <summary>Creates a copy of this row to another dataset.</summary>
    /// <param name="targetDataSet">Target dataset where row is copied to.</param>
    public void copyRow(DataSet targetDataSet)
    {
        // A fresh array, so changing the copied row does not affect the original.
        object[] newData = new object[this.data.Length];
        this.data.CopyTo(newData, 0);
        targetDataSet.addRow(newData);
    }


    /// <summary>Compares one row qith another. </summary>
    /// <param name="other">The other row where this row is compared agains.</param>
    /// <returns>Difference in values.</returns>
    public int CompareTo(DataSetRow other)
    {
        // Iterates over the column count of this row's dataset. The other row must have at least
        // that many values.
        for(int i = 0; i < this.dataset.columnsCount(); i++) {
            int value = SELVANOWebServicesExtensionsContext.compareObjects(this.data[i], other.data[i]);
            if(value != 0)
                return value;
        }
        return 0;
    }


    /// <summary>String presentation of the DataSetRow object with default date format.</summary>
    /// <returns>String presentation of the DataSetRow object.</returns>
    public override string ToString()
    {
        return this.ToString(SELVANOWebServicesExtensionsContext.XML_DATEFORMAT);
    }


    /// <summary>String presentation of the DataSetRow object.</summary>
    /// <param name="dateFormat">Defines format string that is used when timestamps present in dataset are written to string presentation.</param>
    /// <returns>String presentation of the DataSetRow object.</returns>
    public string ToString(string dateFormat)
    {
        IList<string> cells = new List<string>();

        for(int i = 0; i < this.data.Length; i++) {
            cells.Add(SELVANOWebServicesExtensionsContext.presentObjectAsString(data[i], dateFormat));
        }

        return "{" + string.Join(",", cells.ToArray()) + "}";
    }
}
