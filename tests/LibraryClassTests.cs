/*
 * Tests the impact-analysis report and the file store. The report tests build chains of nodes and
 * run them through a context with logger and web-services services, whose address is built from
 * standIn.Port. They then compare header spans, formatted cells and raw cells. The file-store test
 * writes a temporary template and reads it back in each cache mode, including a file added after
 * an OnlyCache store was made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELVANO.SELVANOSuite.ImpactAnalysis;
using SELVANO.SELVANOSuite.SELVANOWebServicesExtensions;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using Xunit;

public class LibraryClassTests
{
    /// <summary>
    /// One path of two nodes: a process named Ordering, linked by flowsto to a process. Its six
    /// attributes make six columns, and columnFormats lines up with them by position: the first
    /// modified gets a date-time format, cost gets two decimals and the second modified a plain
    /// date. mappings turns status A into Active.
    /// </summary>
    private static ImpactAnalysisConfiguration Configuration() => new ImpactAnalysisConfiguration
    {
        modelsQuery = "[PG.3]",
        connections = new[] { new[] {
            new ImpactAnalysisNode { elementTypes = new[] { "process" }, filter = "name=\"Ordering\"", connectionToNext = new[] { "flowsto" },
                attributes = new[] { "name(locale=\"en\")", "status" }, attributeLabels = new[] { "Process", "Status" }, nodeLabel = "From" },
            new ImpactAnalysisNode { elementTypes = new[] { "process" }, attributes = new[] { "name", "modified", "cost", "modified" },
                attributeLabels = new[] { "Next", "Modified", "Cost", "Day" }, nodeLabel = "To" } } },
        mappings = new[] { new Mapping { from = "A", to = "Active" } },
        columnFormats = new[] { null, null, null, new[] { "datetime", "yyyy-MM-dd HH:mm" }, new[] { "numeric", "0.00" }, new[] { "date" } },
    };

    [Fact]
    public void ImpactAnalysisReportJoinsElementsThroughARelation()
    {
        using var standIn = new StandIn();
        var settings = new Dictionary<string, string> { { "qprwebserviceaddress", "http://127.0.0.1:" + standIn.Port + "/" }, { "username", "admin" }, { "password", "secret" } };
        var context = new SELVANOWebServicesExtensionsContext(settings, new[] { ContextService.Logger, ContextService.WebServices });
        var report = new ImpactAnalysisReport(Configuration(), context);
        // An empty string from validation means the configuration has no errors.
        Assert.Equal("", report.validateReportConfiguration());
        ResultDataTable table = report.runReport();
        // The first header row groups the columns by node: From spans its 2 attributes, To its 4.
        Assert.Equal("From/2 To/4", string.Join(" ", table.headers[0].cells.Select(c => c.label + "/" + c.columnSpan)));
        Assert.Equal("Process Status Next Modified Cost Day", string.Join(" ", table.headers[1].cells.Select(c => c.label)));
        // Formatted values are HTML-encoded and follow columnFormats: 1234.5 becomes 1234.50, the
        // date-time is cut to minutes, and the date column shows the date's default ToString text
        // with the time set to zero.
        Assert.Equal(new[] {
            "Ordering|Active|Billing &amp; &lt;payment&gt;|2016-11-27 17:16|1234.50|" + new DateTime(2016, 11, 27).ToString(""),
            "Ordering|Active|Delivery|2017-01-02 08:00|99.00|" + new DateTime(2017, 1, 2).ToString("") },
            table.rows.Select(r => string.Join("|", r.cells.Select(c => c.formattedValue))));
        // A second run returns the same table object, not a new one.
        Assert.Same(table, report.runReport());

        // A longer second path feeds path 0's end columns; raw values stay unformatted, a link or not.
        var configuration = Configuration();
        // status is marked as a portal link, yet its raw value below is still plain text.
        configuration.connections[0][0].portalLinkAttributes = new[] { "status" };
        configuration.connections = new[] { configuration.connections[0], new[] { configuration.connections[0][0],
            new ImpactAnalysisNode { elementTypes = new[] { "process" }, connectionToNext = new[] { "flowsto" } }, configuration.connections[0][1] } };
        table = new ImpactAnalysisReport(configuration, context).runReport();
        // Raw values are neither encoded nor formatted: the number stays 1234.5 and both time
        // columns keep the full UTC text, while status already reads Active.
        Assert.Equal("Ordering|Active|Billing & <payment>|2016-11-27T17:16:29.411Z|1234.5|2016-11-27T17:16:29.411Z", string.Join("|", table.rows[0].cells.Select(c => c.rawValue)));

        // Relation names of a middle level go only to the right ends reached through them.
        table = new ImpactAnalysisReport(new ImpactAnalysisConfiguration { modelsQuery = "[PG.3]", connections = new[] { new[] {
            new ImpactAnalysisNode { customQuery = "[PG.3]", attributes = new[] { "name" }, attributeLabels = new[] { "Model" } },
            new ImpactAnalysisNode { elementTypes = new[] { "process" }, connectionToPrevious = new[] { "parent" }, connectionToNext = new[] { "flowsto" }, connectionToPreviousAsAttribute = true, connectionToNextAsAttribute = true },
            new ImpactAnalysisNode { elementTypes = new[] { "process" }, attributes = new[] { "name" }, attributeLabels = new[] { "Process" } } } } }, context).runReport();
        // A customQuery node selects the model itself; when a right end is reached more than once
        // through the middle level, its relation names are joined with ", ".
        Assert.Equal(new[] { "Order process|parent|flowsto|Billing & <payment>", "Order process|parent, parent|flowsto, flowsto|Delivery" },
            table.rows.Select(r => string.Join("|", r.cells.Select(c => c.rawValue))));
    }

    [Fact]
    public void ImpactAnalysisConfigurationErrors()
    {
        // A null configuration throws at construction, whereas missing connections come back from
        // validation as text.
        Assert.Equal("Configuration is null.", Assert.Throws<Exception>(() => new ImpactAnalysisReport(null, null)).Message);
        Assert.Equal("\"Connections\" is null.", new ImpactAnalysisReport(new ImpactAnalysisConfiguration(), null).validateReportConfiguration());
    }

    [Fact]
    public void FileStoreReadsBelowItsRootInEachMode()
    {
        // A new root for each run, so no earlier files interfere.
        string root = Path.Combine(Path.GetTempPath(), "store-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(root, "templates"));
        File.WriteAllText(Path.Combine(root, "templates", "page.html"), "<p>page</p>");
        foreach (FileStoreMode mode in new[] { FileStoreMode.NoCache, FileStoreMode.Cache, FileStoreMode.OnlyCache })
        {
            using var store = new FileStore(root, new List<string> { "html" }, mode, true);
            // Names are given without the html extension, with / or \ separators and an optional
            // leading slash; the page's 11 characters give 11 bytes.
            Assert.True(store.existsFile("templates/page"));
            Assert.Equal("<p>page</p>", store.getFileAsString("/templates/page"));
            Assert.Equal(11, store.getFileAsByteArray("templates\\page").Length);
            Assert.False(store.existsFile("templates/other"));
        }
        // A trailing separator on the root still resolves the same names.
        using (var trailing = new FileStore(root + Path.DirectorySeparatorChar, new List<string> { "html" }, FileStoreMode.OnlyCache, true))
            Assert.Equal("<p>page</p>", trailing.getFileAsString("templates/page"));
        // An OnlyCache store serves only the files it has read, so a file written after it was
        // made is unknown and reading it throws until readFilesToCache reloads the cache.
        using var cached = new FileStore(root, new List<string> { "html" }, FileStoreMode.OnlyCache, true);
        File.WriteAllText(Path.Combine(root, "late.html"), "late");
        Assert.False(cached.existsFile("late"));
        Assert.Contains("was not found from file cache", Assert.Throws<Exception>(() => cached.getFileAsByteArray("late")).Message);
        cached.readFilesToCache();
        Assert.Equal("late", cached.getFileAsString("late"));
    }
}
