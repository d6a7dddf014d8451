namespace SELVANO.SELVANOSuite.SELVANOWebServicesExtensions;

using SELVANO.SELVANOSuite.ExpressionLanguage;
using System.Runtime.Serialization;

/// <summary>
/// Error that occurred during run where this controller data entry is processed.
/// </summary>
[DataContract(Namespace = "SELVANO.SELVANOSuite.SELVANOWebServicesExtensions")]
public class RunFault
{
}

/// <summary>
/// Result of an expression calculation.
/// </summary>
[DataContract(Namespace = "SELVANO.SELVANOSuite.SELVANOWebServicesExtensions")]
public class ExpressionCalculationResult
{

    [DataMember]
    public bool errorOccurred;
    [DataMember]
    public string errorMessage;
    [DataMember]
    public object value;
    [DataMember]
    public object[] arrayValue;
    [DataMember]
    public ResultDataTable datasetValue;
    [DataMember]
    public string type;

    public static ResultDataTable convertDataSetToResultTable(DataSet dataSet)
    {
        ResultDataTable table = new ResultDataTable();

        // A single header row, with one cell per column and a span of 1.
        ResultDataTableHeader[] headers = new ResultDataTableHeader[1];
        table.headers = headers;
        headers[0] = new ResultDataTableHeader();

        ResultDataTableHeaderCell[] headerCells = new ResultDataTableHeaderCell[dataSet.getColumns().Length];
        headers[0].cells = headerCells;
        for(int i = 0; i < dataSet.getColumns().Length; i++) {
            headerCells[i] = new ResultDataTableHeaderCell();
            headerCells[i].columnSpan = 1;
            headerCells[i].label = dataSet.getColumns()[i];
        }

        // The row count is fixed up front. Cells hold only the raw value, so formatted, sort and
        // datatype values stay unset.
        ResultDataTableRow[] rows = new ResultDataTableRow[dataSet.rowsCount()];
        table.rows = rows;
        for(int i = 0; i < dataSet.rowsCount(); i++) {
            rows[i] = new ResultDataTableRow();
            ResultDataTableCell[] cells = new ResultDataTableCell[dataSet.getColumns().Length];
            rows[i].cells = cells;
            for(int y = 0; y < dataSet.getColumns().Length; y++) {
                cells[y] = new ResultDataTableCell();
                // Cells are read column by column, so they follow the column order of the dataset.
                cells[y].rawValue = dataSet.getCell(y, i);
            }
        }
        return table;
    }
}


/// <summary>
/// Table with either series titles, categories + series data or just series data. Used
/// for table control for now.
/// </summary>
[DataContract(Namespace = "SELVANO.SELVANOSuite.SELVANOWebServicesExtensions")]
public class ResultDataTable
{

    [DataMember]
    public ResultDataTableHeader[] headers;

    [DataMember]
    public ResultDataTableRow[] rows;
}

/// <summary>
/// Flat list of cells in the row etc.
/// </summary>
[DataContract(Namespace = "SELVANO.SELVANOSuite.SELVANOWebServicesExtensions")]
public class ResultDataTableRow
{

    [DataMember]
    public ResultDataTableCell[] cells;

    /// <summary>Optional check for row names. We have no support for name columns (due tables cells are not customizable) and thus some row identifier is needed.</summary>
    [DataMember]
    public string leftIdentifier;

    [DataMember]
    public string rightIdentifier;

}

/// <summary>
/// Cell in the row. Has raw value and optionally a sort value and formattedValue.
/// </summary>
[DataContract(Namespace = "SELVANO.SELVANOSuite.SELVANOWebServicesExtensions")]
public class ResultDataTableCell
{
    [DataMember]
    public object rawValue;

    [DataMember]
    public string formattedValue;


    /// <summary>
    /// Optional value for sorting. This value should be always the same type so that sort compares work.
    /// May not be null.
    /// </summary>
    [DataMember]
    public string sortValue;

    [DataMember]
    public string datatype;
}

/// <summary>
/// Header row of the table.
/// </summary>
[DataContract(Namespace = "SELVANO.SELVANOSuite.SELVANOWebServicesExtensions")]
public class ResultDataTableHeader
{

    [DataMember]
    public ResultDataTableHeaderCell[] cells;
}

/// <summary>
/// Cell in the header row.
/// </summary>
[DataContract(Namespace = "SELVANO.SELVANOSuite.SELVANOWebServicesExtensions")]
public class ResultDataTableHeaderCell
{

    /// <summary>
    /// Either name or label for control. Empty string is not supported for these (null or empty string will crash calculation).
    /// </summary>
    [DataMember]
    public string label;

    /// <summary>
    /// Optional span of the cells.
    /// </summary>
    [DataMember]
    public int columnSpan;

}
