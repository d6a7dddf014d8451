/*
 * Runs one SQL statement against an ODBC connection string and returns every row in a DataSet
 * whose column names come from the reader. The optional third and fourth arguments set the
 * connection and command timeouts in seconds. A value of -1, or no argument, leaves the driver
 * defaults in place. Database nulls become null, and any row whose value count differs from the
 * column count aborts with an exception naming that zero-based row.
 */
using SELVANO.SELVANOSuite.WebServicesExtensions;
using NCalc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Odbc;

namespace SELVANO.SELVANOSuite.ExpressionLanguage.Functions
{
    /*
     *  Connects to ODBC source and executes sql, which returns a dataset (multiple returned columns and as many rows as you like)
     */ 
    public class odbcreaddata : ExpressionFunctionBase
    {
        public odbcreaddata(IFunctionArguments args, IContextManager context, IDictionary<string, object> contextArguments)
            : base(args, context, contextArguments, 2, new string[] { "string", "string", "int", "int" }, false)
        { }

        public override object evaluate()
        {
            string connectionString = (string)parameters[0];
            string sqlCommand = (string)parameters[1];
            int timeoutConnect = -1;
            // The (int) cast is an unboxing, so the argument must arrive as a boxed int; a long or
            // a double throws InvalidCastException.
            if (parameters.Length > 2 && parameters[2] != null) timeoutConnect = (int)parameters[2];
            int timeoutCommand = -1;
            if (parameters.Length > 3 && parameters[3] != null) timeoutCommand = (int)parameters[3];

            // Connect to ODBC source; the connection and the command are disposed however this ends
            using OdbcConnection conn = new OdbcConnection(connectionString);
            // The timeout is set before Open so that it governs the open attempt.
            if (!(timeoutConnect == -1)) conn.ConnectionTimeout = timeoutConnect;
            try
            {
                conn.Open();
            }
            catch (Exception e)
            {
                throw new Exception("Error in opening ODBC connection", e);
            }

            // Create command
            using OdbcCommand cmd = conn.CreateCommand();
            if (!(timeoutCommand == -1)) cmd.CommandTimeout = timeoutCommand;
            cmd.CommandText = sqlCommand;

            OdbcDataReader reader = null;
            try
            {
                // Execute Query
                reader = cmd.ExecuteReader();
            }
            catch (Exception e)
            {
                throw new Exception("Error in excuting ODBC command", e);
            }

            // Read Column Names
            List<string> colNames = new List<string>();
            for(int j=0; j < reader.FieldCount; j++)
            {
                colNames.Add(reader.GetName(j));
            }
            // The column names fix the width of every row added below.
            DataSet dataset = new DataSet(colNames.ToArray());

            // Read Rows
            int rowNo = 0;
            while (reader.Read())
            {
                // Sizing the buffer to the column count means GetValues fills at most that many
                // slots and returns how many it copied.
                object[] rowValue = new object[dataset.columnsCount()];
                int valueCount = reader.GetValues(rowValue);
                for (int i = 0; i < rowValue.Length; i++)
                {
                    // DBNull.Value is swapped for null so callers can test for missing values with
                    // ordinary null checks.
                    if (rowValue[i] == DBNull.Value) rowValue[i] = null;
                }
                if (!(valueCount == dataset.columnsCount()))
                {
                    throw new Exception("Columns count is "+valueCount+" in row "+rowNo+" (zero based index), but the number of columns should be "+dataset.columnsCount()+" (error in reading ODBC data)");
                }
                dataset.addRow(rowValue);
                rowNo++;
            }

            // Close reader
            reader.Close();

            return dataset;
        }
    }
}
