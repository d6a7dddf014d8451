/*
 * Runs integration configurations through Workbench against a StandIn instance, then checks exit
 * codes and log lines for the metrics and modelling-client tasks. The task list is passed as an
 * XML string, and header or row properties choose what each task works on. Each test gets its own
 * StandIn, disposed by the using declaration when the method ends. The last test also builds a
 * context directly to show how the clients behave when they cannot sign in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SELVANO.SELVANOSuite.WebServicesExtensions;
using Xunit;

public class MetricsAndModellingTaskTests
{
    [Fact]
    public void SyncronizeMetricsModelAppliesInheritanceRefreshesAndRecalculates()
    {
        using var standIn = new StandIn();
        // The models header names two models, SC.12 and SC.13. The recalculate flag is given as an
        // expression, so it is evaluated to true rather than read as text.
        var run = new Workbench().Run(standIn.Settings,
            "<syncronizemetricsmodel><headerproperty name='models' value='SC.12,SC.13' /><headerproperty name='recalculate' expression='true' /></syncronizemetricsmodel>");
        Assert.Equal(0, run.ExitCode);
        // The captured scorecard ids are compared as an ordered sequence, so the assertion fixes
        // both the count (three calls) and the order, including id 3 appearing twice.
        Assert.Equal(new[] { "3", "4", "3" }, Regex.Matches(run.Log, "ApplyInheritanceProperties \\(scorecardId=\"(\\d+)\", applyParameter=\"APPLY_TO_ATTACHEDSCORECARDS\", applyWholeChain=\"1\"\\) \\(0\\)").Select(m => m.Groups[1].Value));
        // Two refreshes and, on the next line, two recalculations: one for each of the two listed
        // models.
        Assert.Equal(2, Regex.Matches(run.Log, "RefreshDrillDown \\(targetObjectId=\"0\"\\) \\(0\\)").Count);
        Assert.Equal(2, Regex.Matches(run.Log, "Recalculate \\(periodId=\"0\", date=\"\"\\) \\(0\\)").Count);
        Assert.Contains("Processing recalculate for model id 13", run.Log);
    }

    [Fact]
    public void ModellingClientCreateOrUpdateSetsPropertiesOrCreates()
    {
        using var standIn = new StandIn();
        // The source dataset has two rows. Invoicing already exists under PG.1, so that row is an
        // update. Billing is not found by the name criteria, so that row is a create using
        // typename, name and the createparameters text.
        var run = new Workbench().Run(standIn.Settings,
            "<modellingclientcreateorupdate><headerproperty name='sourcedataset' expression=\"AddDataSetRow(AddDataSetRow(CreateDataSet(StringToArray('name,owner', ',')), 'Invoicing', 'Sales'), 'Billing', 'Finance')\" />" +
            "<rowproperty name='identifierquery' value='[PG.1].subobjects' /><rowproperty name='identifiercriteria' expression=\"'name=&quot;' + [name] + '&quot;'\" />" +
            "<headerproperty name='modelid' value='1' /><headerproperty name='createparameters' value='language=1' />" +
            "<attribute name='typename' value='process' /><attribute name='name' expression='[name]' /><attribute name='owner' expression='[owner]' /><attribute name='parentelementid' value='23' /></modellingclientcreateorupdate>");
        Assert.Equal(0, run.ExitCode);
        // The found object PG.1.23 is addressed by its last id segment, 23, in the Setting
        // property call below.
        Assert.Contains("Updating object PG.1.23", run.Log);
        Assert.Contains("Setting property (elementId=\"23\", property=\"owner\", value=\"Sales\") (0)", run.Log);
        Assert.Contains("Creating element (typename=\"process\", name=\"Billing\", parameters=\"language=1\") (0)", run.Log);
        // 1000 is the element id the Modelling client hands back for the created Billing element,
        // and the later property calls use it.
        Assert.Contains("Setting property (elementId=\"1000\", property=\"owner\", value=\"Finance\") (0)", run.Log);
        Assert.Contains("Setting property (elementId=\"1000\", property=\"parentelementid\", value=\"23\") (0)", run.Log);
        // The name went into the create call, so it is not set again as a separate property.
        Assert.DoesNotContain("elementId=\"1000\", property=\"name\"", run.Log);
        // Assert.Single requires exactly one save for the whole task, not one per row.
        Assert.Single(Regex.Matches(run.Log, "Saving model \\(0\\)"));
    }

    [Fact]
    public void ModellingClientDeleteElementDeletesListedAndQueriedElements()
    {
        using var standIn = new StandIn();
        var run = new Workbench().Run(standIn.Settings,
            "<modellingclientdeleteelement><headerproperty name='sourceobjects' expression=\"ItemsToArray('PG.1.24', 'PG.1.23.7')\" /></modellingclientdeleteelement>" +
            "<modellingclientdeleteelement><headerproperty name='sourcequery' value='[PG.1.23].subobjects' /></modellingclientdeleteelement>");
        Assert.Equal(0, run.ExitCode);
        // From PG.1.24 only the last segment becomes the element id. For PG.1.23.7 the third
        // segment becomes element 23 and the fourth becomes the InstanceId parameter.
        Assert.Contains("Deleting element (elementId=\"24\", parameters=\"\") (0)", run.Log);
        Assert.Contains("Deleting element (elementId=\"23\", parameters=\"InstanceId=7\") (0)", run.Log);
        // Elements 40 and 41 come from the second task's query over PG.1.23's subobjects.
        Assert.Contains("Deleting element (elementId=\"40\", parameters=\"\") (0)", run.Log);
        Assert.Contains("Deleting element (elementId=\"41\", parameters=\"\") (0)", run.Log);
    }

    [Fact]
    public void MetricsAndModellingTaskFailures()
    {
        using var standIn = new StandIn();
        // "SC.x" has no numeric model id part, so the task fails and the run exits with 255.
        var run = new Workbench().Run(standIn.Settings, "<syncronizemetricsmodel><headerproperty name='models' value='SC.x' /></syncronizemetricsmodel>");
        Assert.Equal(255, run.ExitCode);
        Assert.Contains("Error occurred when processing task \"syncronizemetricsmodel\" (task 1)", run.Log);

        // PG.1 has only two segments and no element part, so the id is rejected before any delete
        // call.
        run = new Workbench().Run(standIn.Settings, "<modellingclientdeleteelement><headerproperty name='sourceobjects' expression=\"ItemsToArray('PG.1')\" /></modellingclientdeleteelement>");
        Assert.Equal(255, run.ExitCode);
        Assert.Contains("Following element id is not valid to delete: PG.1", run.Log);

        // PG.1.0 passes the id check, but the client reports error code 1 for element 0, and that
        // text reaches the log.
        run = new Workbench().Run(standIn.Settings, "<modellingclientdeleteelement><headerproperty name='sourceobjects' expression=\"ItemsToArray('PG.1.0')\" /></modellingclientdeleteelement>");
        Assert.Equal(255, run.ExitCode);
        Assert.Contains("SELVANO Modelling Client returned an error code 1. Error occurred when deleting element (elementId=\"0\"", run.Log);

        // Without a username the sign-in fails, and each later call signs in again, the first call included.
        var context = new SELVANOWebServicesExtensionsContext(new Dictionary<string, string>(), new[] { ContextService.Logger, ContextService.MetricsClient, ContextService.ModelingClient });
        for (int i = 0; i < 2; i++)
        {
            Assert.Contains("when authenticating to server", Assert.ThrowsAny<Exception>(() => context.getMetricsClient().getModelIdByName("Metrics model")).Message);
            Assert.Contains("when authenticating to server", Assert.ThrowsAny<Exception>(() => context.getModellingClient().openModel(1)).Message);
        }
    }
}
