/*
 * Checks expression functions that reach a StandIn server, a SQLite file opened through ODBC, a
 * local HttpListener and the file system, comparing each result with a literal. xUnit creates a
 * new instance for every test, so each test gets its own StandIn and an engine wired to its port,
 * and Dispose shuts that StandIn down. E evaluates with optional variables. Show turns a result
 * into the presentation string and formats dates as yyyy-MM-dd. Database and Serve prepare the
 * ODBC and HTTP sources that the last tests read.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using SELVANO.SELVANOSuite.ExpressionLanguage;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using Xunit;

/// <summary>
/// The expression functions that reach outside: the web-services stand-in, an ODBC database and HTTP.
/// </summary>
public class OutsideFunctionTests : IDisposable
{
    /// <summary>
    /// The schema's target namespace matches the default namespace of the search XML in
    /// WebServiceQueries. Because the executesearch element skips checking of every child and
    /// attribute, the scope and criteria markup validates without being described here.
    /// </summary>
    private const string SEARCH_SCHEMA = "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' targetNamespace='http://www.vendor.example/ExpressionSuite/ExecuteSearch' elementFormDefault='qualified'>" +
        "<xs:element name='executesearch'><xs:complexType><xs:sequence><xs:any processContents='skip' minOccurs='0' maxOccurs='unbounded'/></xs:sequence><xs:anyAttribute processContents='skip'/></xs:complexType></xs:element></xs:schema>";
    /// <summary>
    /// Field initializers run before the constructor body, so Port is already known when the
    /// settings are built.
    /// </summary>
    private readonly StandIn standIn = new StandIn();
    private readonly IExpressionEngine engine;

    public OutsideFunctionTests()
    {
        // The service address points at StandIn's port on the loopback address. The admin
        // credentials are the ones that StandIn accepts.
        var settings = new Dictionary<string, string> { { "qprwebserviceaddress", "http://127.0.0.1:" + standIn.Port + "/" }, { "username", "admin" }, { "password", "secret" } };
        engine = new SELVANOWebServicesExtensionsContext(settings, new[] { ContextService.ExpressionEngine, ContextService.Logger, ContextService.WebServices }).getExpressionEngine();
    }

    public void Dispose() => standIn.Dispose();

    private object E(string expression, Dictionary<string, object> vars = null) => engine.evaluateExpressionAsObject(expression, vars);

    /// <summary>
    /// The date format only affects date values; in MetricsMeasureValues they appear unquoted, for
    /// example 2024-01-01.
    /// </summary>
    private string Show(string expression) => SELVANOWebServicesExtensionsContext.presentObjectAsString(E(expression), "yyyy-MM-dd");

    [Fact]
    public void WebServiceQueries()
    {
        // Options inside the attribute list rename columns, so owner becomes "who" and the related
        // flowsto object becomes "next". Shipping's missing owner shows as [null], while its
        // missing related object shows as an empty string.
        Assert.Equal("{{[\"id\",\"name\",\"who\",\"next\"], {\"PG.1.23\",\"Invoicing\",\"Finance\",\"PG.1.24\"}, {\"PG.1.24\",\"Shipping\",[null],\"\"}}}",
            Show("From('[PG.1].subobjects', 'typename=\"process\"', 'name', 'id,name,owner(as=\"who\"),related(relation=\"flowsto\", as=\"next\")')"));
        // A plain array is shown in square brackets, whereas datasets like the one above use
        // double braces with a header row.
        Assert.Equal("[\"PG.1.23\",\"PG.1.24\"]", Show("QueryObjects('[PG.1].subobjects', 'NOT typename=\"attachment\"', '', 'id')"));
        Assert.Equal(2, E("QueryObjectsCount('[PG.1].subobjects', '', '')"));
        // Sum 5.0 and average 2.5 mean two measures contribute weights. Sums come back as doubles.
        Assert.Equal(5.0, E("QueryObjectsSum('[SC.12].subobjects', 'typename=\"measure\"', 'weight', '')"));
        Assert.Equal(2.5, E("QueryObjectsAverage('[SC.12].subobjects', 'typename=\"measure\"', 'weight', '')"));
        // 1333.5 / 333.375 = 4, so four objects under PG.3 carry a cost.
        Assert.Equal(1333.5, E("QueryObjectsSum('[PG.3].subobjects', '', 'cost', '')"));
        Assert.Equal(333.375, E("QueryObjectsAverage('[PG.3].subobjects', '', 'cost', '')"));
        // The fifth argument, '2', caps the rows. DataSetSize reports 2 even though four costed
        // objects exist under PG.3.
        Assert.Equal(2, E("DataSetSize(From('[PG.3].subobjects', '', 'id', 'id,name', '2'))"));
        Assert.Equal("Invoicing", E("QueryObjectsFirstAttribute('[PG.1].subobjects', '', 'name', 'name')"));
        Assert.Equal("Invoicing;Shipping", E("QueryObjectsConcatenate('[PG.1].subobjects', '', 'name', 'name', '', ';')"));
        // Repeated type names collapse, so the two measures give a single "measure" entry.
        Assert.Equal("scorecard;measure;period", E("QueryObjectsUnique('[SC.12].subobjects', '', '', 'typename', '', ';')"));
        // The fourth argument follows the flowsto relation from PG.1.23 to Shipping. With two
        // comma-separated ids and '|' as the fifth argument, both names are joined, giving
        // "Finance|Shipping|Invoicing|Shipping".
        Assert.Equal("Finance|Shipping|Invoicing|Shipping", E("GetAttribute('PG.1.23', 'owner') + '|' + GetAttribute('PG.1.23', 'name', '', 'flowsto') + '|' + GetAttribute('PG.1.23,PG.1.24', 'name', '', '', '|')"));
        Assert.Equal("[\"Invoicing\",\"Finance\"]", Show("GetAttributes('PG.1.23', 'name,owner')"));
        // The portal URL is built from the configured service address, then portal/, then the id,
        // then the view as a query parameter.
        Assert.Equal("http://127.0.0.1:" + standIn.Port + "/portal/PG.1.23?view=Management", E("GetPortalUrl('PG.1.23', 'Management', '')"));
        Assert.Matches("^[0-9a-f-]{36}$", (string)E("WsSessionId()"));
        // The third group name contains a double quote and an OR clause. The expected false shows
        // it is matched as one whole name and does not widen the group query.
        Assert.Equal(true, E("BelongsToGroup('Administrators') and not BelongsToGroup('Nobody') and not BelongsToGroup('Nobody\" OR name<>\"x')"));
        Assert.Equal("UM.1 Administrator", E("CurrentUser() + ' ' + CurrentUser('name')"));
        // The path climbs the parent chain from PG.1.40 and joins names with '/'. The object's own
        // name, Process manual, is not part of the result.
        Assert.Equal("[\"Process model/Invoicing\"]", Show("DiagramPath('PG.1.40', 'name', 'parent', '/', '')"));
        Assert.Equal("SC.12.31", E("LatestValuePeriod('SC.12.20', 'actual')"));
        // In C# source, \\' becomes \' inside the expression, which escapes a single quote within
        // the quoted filter.
        Assert.Equal("[\"late invoice\"]", Show("SubAttributesAsArray('PG.1.23', 'risks', 'title', '[level] = \\'high\\'')"));
        Assert.Equal("{{[\"title\",\"owner_name\"], {\"late invoice\",\"finance\"}, {\"wrong amount\",\"sales\"}}}", Show("SubAttributesAsDataSet('PG.1.23', 'risks', StringToArray('title,owner_name', ','))"));
        var search = new Dictionary<string, object> { { "xsd", SEARCH_SCHEMA }, { "xml", "<executesearch xmlns='http://www.vendor.example/ExpressionSuite/ExecuteSearch'>" +
            "<scopepart query='[PG.1].subobjects'><attribute name='name'/><attribute name='owner'/></scopepart><scopepart query='[SC.12].subobjects'><attribute name='name'/></scopepart>" +
            "<criteria type='or'><criteria type='text' searchtext='INV' comparisontype='begin' matchcase='false'/><criteria type='text' attribute='name' searchtext='Sales' comparisontype='contain' matchcase='true'/></criteria></executesearch>" } };
        // The first criterion matches Invoicing's name regardless of case. The second requires
        // "Sales" with matching case, but only in the name attribute.
        Assert.Equal(new object[] { "PG.1.23", "SC.12.2", "SC.12.4" }, E("ExecuteSearch(XmlDocument([xml], [xsd]))", search));
    }

    [Fact]
    public void GraphsAndEmbeddedFiles()
    {
        // Only the first four bytes are compared, through a range slice, so the rest of the image
        // data may vary.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, ((byte[])E("QprGraphData('SC.12.20', '')"))[..4]);
        Assert.Equal("image/png", E("QprGraphMediaType('SC.12.20', '')"));
        Assert.Equal(new[] { 3, 2 }, E("QprGraphDimensions('SC.12.20', '')"));
        Assert.Equal("Process manual", E("FileDataToString(QprEmbeddedFileData('PG.1.40', 'content', ''))"));
    }

    [Fact]
    public void MetricsMeasureValues()
    {
        // The same measure is listed twice, once for each series, and each is given its own column
        // name. The 2024 period has no target value, so that cell is [null]. Values stay strings,
        // while the period dates come out through the yyyy-MM-dd format.
        Assert.Equal("{{[\"periodid\",\"periodname\",\"startdate\",\"enddate\",\"revenue\",\"target\"], {\"SC.12.30\",\"2024\",2024-01-01,2024-12-31,\"100\",[null]}, {\"SC.12.31\",\"2025\",2025-01-01,2025-12-31,\"120\",\"110\"}}}",
            Show("MetricsMeasureValues(StringToArray('SC.12.20,SC.12.20', ','), StringToArray('actual,target', ','), StringToArray('revenue,target', ','), 'value')"));
    }

    /// <summary>
    /// Creates a fresh SQLite file in the temp folder holding one row, ("ann", 25), and returns the
    /// file's path. The connection and command are disposed when the method returns.
    /// </summary>
    private static string Database()
    {
        string file = Path.Combine(Path.GetTempPath(), "odbc-" + Guid.NewGuid().ToString("N") + ".db");
        using var connection = new OdbcConnection("Driver=SQLite3;Database=" + file);
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = "create table people(name text, age integer)";
        command.ExecuteNonQuery();
        // ODBC binds ? placeholders by position, so the parameters must be added in column order;
        // their names are not used for matching.
        command.CommandText = "insert into people values (?, ?)";
        command.Parameters.Add(new OdbcParameter("name", "ann"));
        command.Parameters.Add(new OdbcParameter("age", 25));
        command.ExecuteNonQuery();
        return file;
    }

    [Fact]
    public void OdbcReadData()
    {
        var vars = new Dictionary<string, object> { { "connection", "Driver=SQLite3;Database=" + Database() } };
        // The empty format string is passed because there are no dates here. The integer age is
        // shown unquoted, as 25.
        Assert.Equal("{{[\"name\",\"age\"], {\"ann\",25}}}", SELVANOWebServicesExtensionsContext.presentObjectAsString(E("OdbcReadData([connection], 'select name, age from people')", vars), ""));
    }

    /// <summary>Serves one file on 127.0.0.1 for one request at a time, answering 404 for any other path.</summary>
    private static string Serve(string path, string content)
    {
        var listener = new HttpListener();
        int port = new StandInPort().Port;
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        // The loop runs on a background task so the method can return the base URL at once.
        // GetContext blocks until each request arrives.
        Task.Run(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                byte[] body = Encoding.UTF8.GetBytes(content);
                // Only an exact match on the path gets 200; any other path gets an empty 404 body.
                context.Response.StatusCode = context.Request.Url.AbsolutePath == path ? 200 : 404;
                context.Response.ContentType = "text/plain";
                if (context.Response.StatusCode == 200) context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        });
        return "http://127.0.0.1:" + port;
    }

    [Fact]
    public void FilesAndHttp()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "on disk");
        var vars = new Dictionary<string, object> { { "file", file }, { "server", Serve("/hello.txt", "served") } };
        Assert.Equal("on disk", E("FileDataToString(LoadFileFromDisk([file]))", vars));
        Assert.Equal("served", E("FileDataToString(HttpFileData([server] + '/hello.txt'))", vars));
        // The first URL answers 404, so the content comes from the second URL, which is tried as a
        // fallback.
        Assert.Equal("served", E("FileDataToString(HttpFileData([server] + '/missing.txt', [server] + '/hello.txt'))", vars));
        // The media type is taken from the Content-Type that Serve sends, text/plain.
        Assert.Equal("text/plain", E("HttpFileMediaType([server] + '/hello.txt')", vars));
    }

    [Fact]
    public void OutsideFailures()
    {
        // An empty id yields an empty string here, whereas LatestValuePeriod on the next line
        // raises an error for an empty id.
        Assert.Equal("", E("GetAttribute('', 'name')"));
        Assert.Contains("Object id is empty in LatestValuePeriod function", ExpressionCoreTests.Failure(() => E("LatestValuePeriod('', 'actual')")));
        Assert.Contains("Object \"PG.9\" was not found", ExpressionCoreTests.Failure(() => E("GetAttribute('PG.9', 'name')")));
        Assert.Contains("Measure SC.12.3 is not valid in MetricsMeasureValues function", ExpressionCoreTests.Failure(() => E("MetricsMeasureValues(StringToArray('SC.12.3', ','), StringToArray('actual', ','), StringToArray('v', ','), 'value')")));
        var vars = new Dictionary<string, object> { { "connection", "Driver=SQLite3;Database=" + Database() } };
        Assert.Contains("no such table: nosuchtable", ExpressionCoreTests.Failure(() => E("OdbcReadData([connection], 'select * from nosuchtable')", vars)));
        // No listener is started on this port in this test, so the request cannot connect.
        // HttpFileData then returns null instead of raising an error.
        string unreachable = "http://127.0.0.1:" + new StandInPort().Port + "/file.txt";
        Assert.Null(E("HttpFileData('" + unreachable + "')"));
        Assert.Contains("Tried to read file", ExpressionCoreTests.Failure(() => E("LoadFileFromDisk('/nonexistent/file.txt')")));
    }
}
