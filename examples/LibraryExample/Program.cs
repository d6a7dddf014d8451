using System;
using System.Collections.Generic;
using System.Linq;
using SELVANO.SELVANOSuite.ImpactAnalysis;
using SELVANO.SELVANOSuite.SELVANOWebServicesExtensions;
using SELVANO.SELVANOSuite.WebServicesExtensions;

namespace LibraryExample
{
    /// <summary>
    /// Uses the two library classes that the workbench does not call: runs an impact-analysis report
    /// (processes of PG.3 and the processes they flow to) against the web services at the given
    /// address and prints the table, then reads a file below a folder through a FileStore.
    /// Usage: LibraryExample &lt;web services address&gt; &lt;folder&gt; &lt;file below the folder&gt;
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var settings = new Dictionary<string, string> { { "qprwebserviceaddress", args[0] }, { "username", "admin" }, { "password", "secret" } };
            using (var context = new SELVANOWebServicesExtensionsContext(settings, new[] { ContextService.Logger, ContextService.WebServices }))
            {
                var configuration = new ImpactAnalysisConfiguration
                {
                    modelsQuery = "[PG.3]",
                    connections = new[] { new[] {
                        new ImpactAnalysisNode { elementTypes = new[] { "process" }, connectionToNext = new[] { "flowsto" }, attributes = new[] { "name", "status" }, attributeLabels = new[] { "Process", "Status" } },
                        new ImpactAnalysisNode { elementTypes = new[] { "process" }, attributes = new[] { "name", "modified" }, attributeLabels = new[] { "Flows to", "Modified" } } } },
                    mappings = new[] { new Mapping { from = "A", to = "Active" }, new Mapping { from = "D", to = "Draft" } },
                    columnFormats = new[] { null, null, null, new[] { "datetime", "yyyy-MM-dd" } },
                };
                var report = new ImpactAnalysisReport(configuration, context);
                string problem = report.validateReportConfiguration();
                if (problem != "") throw new Exception(problem);
                ResultDataTable table = report.runReport();
                foreach (ResultDataTableHeader header in table.headers)
                    Console.WriteLine(string.Join(" | ", header.cells.Select(cell => cell.label)));
                foreach (ResultDataTableRow row in table.rows)
                    Console.WriteLine(string.Join(" | ", row.cells.Select(cell => cell.formattedValue)));
            }

            using (var store = new FileStore(args[1], new List<string> { "" }, FileStoreMode.Cache, true))
            {
                Console.WriteLine();
                Console.WriteLine(args[2] + ": " + store.getFileAsString(args[2]).Split('\n')[0].Trim());
            }
        }
    }
}
