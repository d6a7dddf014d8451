using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Runs the built ETLTaskWorkbench program as a child process, as a user does.
/// </summary>
internal class Workbench
{
    public const string NS = "http://schemas.etlworkbench.example/ETLTaskWorkbench";
    public readonly string Directory = Path.Combine(Path.GetTempPath(), "etl-" + Guid.NewGuid().ToString("N"));
    public int ExitCode;
    public string Output;

    public Workbench()
    {
        System.IO.Directory.CreateDirectory(Directory);
    }

    /// <summary>The build output of a sibling project, in the same configuration as the tests.</summary>
    public static string Built(string project, string dll)
    {
        string testOutput = AppContext.BaseDirectory.TrimEnd('/');
        string tfm = Path.GetFileName(testOutput), configuration = Path.GetFileName(Path.GetDirectoryName(testOutput));
        return Path.GetFullPath(Path.Combine(testOutput, "../../../..", project, "bin", configuration, tfm, dll));
    }

    public string Log => File.Exists(Path.Combine(Directory, "run.log")) ? File.ReadAllText(Path.Combine(Directory, "run.log")) : "";

    /// <summary>Writes the configuration (root attributes and children) and runs the program on it.</summary>
    public Workbench Run(string settings, string children, params string[] arguments)
    {
        string file = Path.Combine(Directory, "configuration.xml");
        File.WriteAllText(file, "<integrationconfiguration xmlns=\"" + NS + "\" logfile=\"run.log\" loglevel=\"verbose\" " + settings + ">" + children + "</integrationconfiguration>");
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = Directory, RedirectStandardOutput = true, RedirectStandardInput = true };
        start.ArgumentList.Add(Built("001_SELVANOSELVANOSuiteETLTaskWorkbe", "ETLTaskWorkbench.dll"));
        foreach (string argument in arguments.Length > 0 ? arguments : new[] { file }) start.ArgumentList.Add(argument);
        using (Process process = Process.Start(start))
        {
            process.StandardInput.Close();
            Output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            ExitCode = process.ExitCode;
        }
        return this;
    }
}
