/*
 * Runs the web-services tasks through Workbench against a StandIn instance. It then reads
 * StandIn's stored objects, attributes, binary elements and measure values to confirm what was
 * created, updated, deleted, exported or imported. Most inputs are built as datasets by
 * expressions inside header properties. MEASURE_VALUES and the Values helper are shared by the two
 * import tests. The last test covers authentication in both password and passed-session modes,
 * unknown operations and ambiguous identifier queries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using Xunit;

public class WebServicesTaskTests
{
    /// <summary>
    /// Three rows, counted from 0. Row 0 puts 5 into SC.12.20 for 2024. Row 1 names period
    /// "nosuchperiod", which the error-mode tests rely on; the first import test replaces it with
    /// '2025'. Row 2 puts 7.5 into SC.12.21 on scorecard SC.12.1 for 2025.
    /// </summary>
    private const string MEASURE_VALUES = "AddDataSetRow(AddDataSetRow(AddDataSetRow(CreateDataSet(StringToArray('measure,scorecard,series,period,value', ',')), " +
        "'SC.12.20', 'SC.12.2', 'actual', '2024', 5), 'SC.12.21', 'SC.12.2', 'actual', 'nosuchperiod', 6), 'SC.12.21', 'SC.12.1', 'actual', '2025', 7.5)";

    [Fact]
    public void CreateOrUpdateCreatesUpdatesAndSetsBinaryData()
    {
        using var standIn = new StandIn();
        var run = new Workbench();
        // notes.txt is written into the run directory so that the relative path in
        // LoadFileFromDisk finds it.
        File.WriteAllText(Path.Combine(run.Directory, "notes.txt"), "notes");
        // No process exists under PG.2 yet, so the first task creates both PG.1 processes in row
        // order: Invoicing becomes PG.2.1 and Shipping becomes PG.2.2. The second task then finds
        // PG.2.1 by name and only updates its owner and description.
        run.Run(standIn.Settings, "<commonparameters><parameter name='owner' value='common' /></commonparameters>" +
            "<webservicescreateorupdate><headerproperty name='sourcequery' value='[PG.1].subobjects' /><headerproperty name='sourcecriteria' value='typename=\"process\"' />" +
            "<headerproperty name='sourceattributes' value='name,owner' /><headerproperty name='owner' value='' /><headerproperty name='createnamespace' value='PG.2' />" +
            "<rowproperty name='identifierquery' value='[PG.2].subobjects' /><rowproperty name='identifiercriteria' expression=\"'name=&quot;' + [name] + '&quot;'\" />" +
            "<attribute name='typename' value='process' /><attribute name='name' expression='[name]' /><attribute name='parentelementid' value='PG.2' />" +
            "<attribute name='owner' expression=\"[owner] + '!'\" /><attribute name='description' value='copied' setseparately='true' />" +
            "<binaryattribute name='notes' expression=\"LoadFileFromDisk('notes.txt')\" mimetype=\"'text/plain'\" filename=\"'notes.txt'\" /></webservicescreateorupdate>" +
            "<webservicescreateorupdate><headerproperty name='sourcedataset' expression=\"AddDataSetRow(CreateDataSet(StringToArray('name,owner', ',')), 'Invoicing', 'Sales')\" />" +
            "<rowproperty name='identifierquery' value='[PG.2].subobjects' /><rowproperty name='identifiercriteria' expression=\"'name=&quot;' + [name] + '&quot;'\" />" +
            "<attribute name='owner' expression='[owner]' /><attribute name='description' value='updated' setseparately='true' /></webservicescreateorupdate>");
        Assert.Equal(0, run.ExitCode);
        XElement created = standIn.Object("PG.2.1");
        Assert.Equal("Invoicing", (string)created.Attribute("name"));
        Assert.Equal("PG.2", (string)created.Attribute("parent"));
        Assert.Equal("Sales", standIn.Attribute("PG.2.1", "owner"));
        Assert.Equal("updated", standIn.Attribute("PG.2.1", "description"));
        // Shipping has no source owner and ends with "!", so the common parameter value 'common'
        // does not reach [owner] for that row; the header property owner is set to empty in the
        // same task.
        Assert.Equal("!", standIn.Attribute("PG.2.2", "owner"));
        Assert.Equal("copied", standIn.Attribute("PG.2.2", "description"));
        XElement notes = created.Elements("binary").Single();
        Assert.Equal("notes.txt", (string)notes.Attribute("filename"));
        // The binary content is stored as base64 and decodes back to the file text.
        Assert.Equal("notes", System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(notes.Value)));
        Assert.Contains("Updating object PG.2.1", run.Log);
    }

    [Fact]
    public void DeleteObjectDeletesQueriedAndListedObjects()
    {
        using var standIn = new StandIn();
        // The criteria limit the first task to Process manual (PG.1.40), so its sibling PG.1.41
        // must survive. The second task mixes ids from a process model and a scorecard model.
        var run = new Workbench().Run(standIn.Settings,
            "<webservicesdeleteobject><headerproperty name='sourcequery' value='[PG.1.23].subobjects' /><headerproperty name='sourcecriteria' value='name=\"Process manual\"' /></webservicesdeleteobject>" +
            "<webservicesdeleteobject><headerproperty name='sourceobjects' expression=\"ItemsToArray('PG.1.24', 'SC.13.1')\" /></webservicesdeleteobject>");
        Assert.Equal(0, run.ExitCode);
        Assert.Null(standIn.Object("PG.1.40"));
        Assert.Null(standIn.Object("PG.1.24"));
        Assert.Null(standIn.Object("SC.13.1"));
        Assert.NotNull(standIn.Object("PG.1.41"));
    }

    [Fact]
    public void ExportFilesWritesEachObjectsContent()
    {
        using var standIn = new StandIn();
        var run = new Workbench().Run(standIn.Settings,
            "<exportfiles><headerproperty name='sourcequery' value='[PG.1.23].subobjects' /><headerproperty name='sourceattributes' value='name' />" +
            "<rowproperty name='getbinarydataobjectid' expression='[id]' /><headerproperty name='getbinarydataattribute' value='content' />" +
            "<headerproperty name='filepath' value='.' /><rowproperty name='filename' expression=\"[name] + '.txt'\" /></exportfiles>");
        // The file path '.' resolves against the run directory. PG.1.41 has no content, so no file
        // is written for it and only a log line records it.
        Assert.Equal(0, run.ExitCode);
        Assert.Equal("Process manual", File.ReadAllText(Path.Combine(run.Directory, "Process manual.txt")));
        Assert.False(File.Exists(Path.Combine(run.Directory, "Empty attachment.txt")));
        Assert.Contains("has no content, embedded attachment object id=PG.1.41", run.Log);
    }

    /// <summary>
    /// Formats each stored value as scorecard/period=value and joins them with ';'. For example,
    /// row 0 of MEASURE_VALUES appears as "SC.12.2/SC.12.30=5", since period 2024 is SC.12.30.
    /// </summary>
    private static string Values(StandIn standIn, string measure) =>
        string.Join(";", standIn.Object(measure).Elements("value").Select(v => v.Attribute("scorecard").Value + "/" + v.Attribute("period").Value + "=" + v.Value));

    [Fact]
    public void ImportMeasureValuesReachesTheMeasures()
    {
        using var standIn = new StandIn();
        var run = new Workbench().Run(standIn.Settings,
            "<importmeasurevalues><headerproperty name='sourcedataset' expression=\"" + MEASURE_VALUES.Replace("'nosuchperiod'", "'2025'") + "\" />" +
            "<headerproperty name='modelid' value='SC.12' /><headerproperty name='errormode' value='1' /></importmeasurevalues>");
        Assert.Equal(0, run.ExitCode);
        // SC.12.20 already holds values before the import, so only the tail is checked.
        Assert.EndsWith(";SC.12.2/SC.12.30=5", Values(standIn, "SC.12.20"));
        // SC.12.21 holds exactly the two imported rows, in dataset order, and 7.5 keeps its
        // fraction.
        Assert.Equal("SC.12.2/SC.12.31=6;SC.12.1/SC.12.31=7.5", Values(standIn, "SC.12.21"));
    }

    [Fact]
    public void ImportMeasureValuesErrorModes()
    {
        string Task(string mode) => "<importmeasurevalues><headerproperty name='sourcedataset' expression=\"" + MEASURE_VALUES + "\" />" +
            "<headerproperty name='modelid' value='SC.12' /><headerproperty name='errormode' value='" + mode + "' /></importmeasurevalues>";
        // Modes 1 to 3 share one StandIn. Mode 4 gets a fresh one so that values from earlier runs
        // cannot mix into its check.
        using (var standIn = new StandIn())
        {
            var run = new Workbench().Run(standIn.Settings, Task("1"));
            Assert.Equal(255, run.ExitCode);
            Assert.Contains("Mass import failed in ImportMeasureValues task (errormode 1)", run.Log);
            Assert.Contains("Period \"nosuchperiod\" was not found", run.Log);
            run = new Workbench().Run(standIn.Settings, Task("2"));
            Assert.Equal(0, run.ExitCode);
            Assert.Contains("Mass import failed in ImportMeasureValues task (errormode 2)", run.Log);
            // Mode 2 logs the mass import failure but still exits with 0, and nothing reaches
            // SC.12.21.
            Assert.Equal("", Values(standIn, "SC.12.21"));
            run = new Workbench().Run(standIn.Settings, Task("3"));
            Assert.Equal(255, run.ExitCode);
            Assert.Contains("Value-by-value import failed in row 1", run.Log);
            Assert.EndsWith(";SC.12.2/SC.12.30=5", Values(standIn, "SC.12.20"));
            // Mode 3 stops at row 1, so row 2 is never written and SC.12.21 stays empty.
            Assert.Equal("", Values(standIn, "SC.12.21"));
        }
        using (var standIn = new StandIn())
        {
            var run = new Workbench().Run(standIn.Settings, Task("4"));
            Assert.Equal(0, run.ExitCode);
            // Mode 4 reports the bad row with all of its fields, skips it and imports the others.
            Assert.Contains("with following errors: [row:1, scorecard:SC.12.2, measure:SC.12.21, series:actual, period:nosuchperiod, value:6]", run.Log);
            Assert.Equal("SC.12.1/SC.12.31=7.5", Values(standIn, "SC.12.21"));
        }
    }

    [Fact]
    public void PerformObjectOperationFromPropertiesAndDataSet()
    {
        using var standIn = new StandIn();
        // The objectid cell of the second dataset row is an array, so the recalculate operation is
        // applied to both SC.12 and SC.13.
        var run = new Workbench().Run(standIn.Settings,
            "<performobjectoperation><headerproperty name='objectid' value='PG.1' /><headerproperty name='operation' value='validate' /></performobjectoperation>" +
            "<performobjectoperation><headerproperty name='dataset' expression=\"AddDataSetRow(AddDataSetRow(CreateDataSet(StringToArray('objectid,operation,options', ',')), " +
            "'PG.1.23', 'publish', ''), ItemsToArray('SC.12', 'SC.13'), 'recalculate', '')\" /></performobjectoperation>");
        Assert.Equal(0, run.ExitCode);
        Assert.Equal("validate", standIn.Attribute("PG.1", "lastoperation"));
        Assert.Equal("publish", standIn.Attribute("PG.1.23", "lastoperation"));
        Assert.Equal("recalculate", standIn.Attribute("SC.12", "lastoperation"));
        Assert.Equal("recalculate", standIn.Attribute("SC.13", "lastoperation"));
    }

    [Fact]
    public void FailuresOfTheWebServicesTasks()
    {
        using var standIn = new StandIn();
        // Settings is attribute text, so replacing the password value yields bad credentials.
        var run = new Workbench().Run(standIn.Settings.Replace("secret", "wrong"), "<performobjectoperation><headerproperty name='objectid' value='PG.1' /><headerproperty name='operation' value='validate' /></performobjectoperation>");
        Assert.Equal(255, run.ExitCode);
        Assert.Contains("Error in Web Services' Authenticate method.", run.Log);
        Assert.Contains("Authentication failed for user \"admin\"", run.Log);
        var settings = new Dictionary<string, string> { { "qprwebserviceaddress", "http://127.0.0.1:" + standIn.Port + "/" }, { "username", "admin" }, { "password", "wrong" } };
        IWebServicesClient client = new SELVANOWebServicesExtensionsContext(settings, new[] { ContextService.Logger, ContextService.WebServices }).getWebServicesClient();
        for (int i = 0; i < 2; i++)
            Assert.Contains("Error in Web Services' Authenticate method.", Assert.Throws<Exception>(() => client.queryObjects("[PG.1]", "", "", "name", "")).Message);

        // In passed-session mode no username or password is given; StandIn accepts only the
        // session id "example-session".
        string passedSession = "qprwebserviceaddress=\"http://127.0.0.1:" + standIn.Port + "/\" qprauthenticationmode=\"passedsession\" webservicesessionid=";
        string validate = "<performobjectoperation><headerproperty name='objectid' value='PG.1' /><headerproperty name='operation' value='validate' /></performobjectoperation>";
        Assert.Equal(0, new Workbench().Run(passedSession + "\"example-session\"", validate).ExitCode);
        run = new Workbench().Run(passedSession + "\"wrong\"", validate);
        Assert.Equal(255, run.ExitCode);
        Assert.Contains("Session \"wrong\" is not valid", run.Log);

        run = new Workbench().Run(standIn.Settings, "<performobjectoperation><headerproperty name='objectid' value='PG.1' /><headerproperty name='operation' value='explode' /></performobjectoperation>");
        Assert.Equal(255, run.ExitCode);
        Assert.Contains("Operation \"explode\" is not known", run.Log);

        // Without identifier criteria the query returns both subobjects of PG.1, which makes the
        // identification ambiguous.
        run = new Workbench().Run(standIn.Settings,
            "<webservicescreateorupdate><headerproperty name='sourcedataset' expression=\"AddDataSetRow(CreateDataSet(StringToArray('name', ',')), 'x')\" />" +
            "<headerproperty name='identifierquery' value='[PG.1].subobjects' /><attribute name='owner' value='y' /></webservicescreateorupdate>");
        Assert.Equal(255, run.ExitCode);
        Assert.Contains("Identifying query returned more than one object. Query: \"[PG.1].subobjects\"", run.Log);
    }
}
