namespace SELVANO.SELVANOSuite.ExpressionLanguage;

using SELVANO.SELVANOSuite.WebServicesExtensions;
using System;
using System.Collections.Generic;

/// <summary>Compares two dataset rows.</summary>
public class DatasetComparer : IComparer<DataSetRow>
{

    /// <summary>
    /// Sortby attributes are in a list, so that values of first attribute is firstly checked.
    /// If those values are same, second attribute is checked etc.
    /// </summary>
    private string[] sortbyAttributes;
    private string[] sortbyDirection;


    public DatasetComparer(string sortBy)
    {
        // The format is "col1 desc, col2 asc, col3". The direction suffix is case-insensitive and
        // defaults to ascending.
        string[] attributes = sortBy.Split(',');

        this.sortbyAttributes = new string[attributes.Length];
        this.sortbyDirection = new string[attributes.Length];

        for(int i = 0; i < attributes.Length; i++) {
            string candidate = attributes[i].Trim();
            // The length check keeps a bare " desc" from leaving an empty column name. Because of
            // the trim, a lone "desc" is treated as a column name.
            if(candidate.ToLower().EndsWith(" desc") && candidate.Length > 5) {
                this.sortbyDirection[i] = "desc";
                this.sortbyAttributes[i] = candidate.Substring(0, candidate.Length - 5).Trim();
            } else {
                // default is "asc"
                this.sortbyDirection[i] = "asc";
                if(candidate.ToLower().EndsWith(" asc")) {
                    this.sortbyAttributes[i] = candidate.Substring(0, candidate.Length - 4).Trim();
                } else {
                    this.sortbyAttributes[i] = candidate;
                }
            }
        }
    }


    /// <summary>Compares two dataset rows.</summary>
    /// <param name="datasetRow1">First dataset row</param>
    /// <param name="datasetRow2">Second dataset row</param>
    /// <returns>Comparison result</returns>
    public int Compare(DataSetRow datasetRow1, DataSetRow datasetRow2)
    {
        for(int i = 0; i < this.sortbyAttributes.Length; i++) {
            // Throws when a column name is not found, so a bad sort specification fails during the
            // sort.
            int compareValue = SELVANOWebServicesExtensionsContext.compareObjects(datasetRow1.getCell(this.sortbyAttributes[i]), datasetRow2.getCell(this.sortbyAttributes[i]));
            if(compareValue != 0)
                return this.sortbyDirection[i] == "asc" ? compareValue : -compareValue;
        }
        return 0;
    }


}
