/*
 * Drives whole runs through Workbench with empty settings and checks exit codes and messages. A
 * successful run exits with 0. Each failure exits with 255, which is the byte value of -1 that the
 * test name refers to. Failures that occur before the configuration is loaded are checked in
 * Output; failures inside a task are checked in Log. Run returns the Workbench itself, so
 * ExitCode, Log and Output are read from the same object.
 */
using System.IO;
using Xunit;

public class ProgramTests
{
    [Fact]
    public void RunsCommonParametersToTheEnd()
    {
        // Each parameter can use earlier ones: b is "x" + "Y" = "xY", and c is its length, 2.
        var run = new Workbench().Run("", "<commonparameters><parameter name='a' value='x' />" +
            "<parameter name='b' expression=\"[a] + ToUpper('y')\" /><parameter name='c' expression=\"Length([b])\" /></commonparameters>");
        Assert.Equal(0, run.ExitCode);
        Assert.Contains("End expression: [a] + ToUpper('y')", run.Log);
        Assert.Contains("Integration ended successfully", run.Log);
    }

    [Fact]
    public void FailsWithAMessageAndMinusOne()
    {
        // An argument list that holds only an empty string counts as no configuration location.
        var run = new Workbench().Run("", "", new string[] { "" });
        Assert.Equal(255, run.ExitCode);
        Assert.Contains("Configuration file location was not provided as a parameter.", run.Output);

        run = new Workbench().Run("", "", "missing.xml");
        Assert.Equal(255, run.ExitCode);
        Assert.Contains("Configuration file could not be read from disk", run.Output);

        run = new Workbench().Run("", "<unknowntask />");
        Assert.Equal(255, run.ExitCode);
        Assert.Contains("Configuration file is not valid", run.Output);
        Assert.Contains("unknowntask", run.Output);

        // plain.xml holds only the root element and its attributes, with no tasks; it still fails
        // the validity check.
        run = new Workbench();
        File.WriteAllText(Path.Combine(run.Directory, "plain.xml"), "<integrationconfiguration logfile='run.log' loglevel='verbose' />");
        Assert.Equal(255, run.Run("", "", "plain.xml").ExitCode);
        Assert.Contains("Configuration file is not valid", run.Output);
    }

    [Fact]
    public void FailingTaskLogsTheChainWithStackTraces()
    {
        // The unterminated call "Foo(" fails to parse. The log shows the error chain, the task
        // index and stack traces that pass through IntegrationTaskBase.
        var run = new Workbench().Run("", "<performobjectoperation><headerproperty name='objectid' expression='Foo(' /></performobjectoperation>");
        Assert.Equal(255, run.ExitCode);
        Assert.Contains("Syntax error in expression \"Foo(\"", run.Log);
        Assert.Contains("Error occurred when processing task \"performobjectoperation\" (task 1)", run.Log);
        Assert.Contains("Stack trace:", run.Log);
        Assert.Contains("IntegrationTaskBase", run.Log);
        Assert.Contains("Integration ending with errors", run.Log);
    }
}
