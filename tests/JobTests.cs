using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Each test runs the built RS232 as its users do: a process of its own with arguments, in a
// fresh working directory, and reads what it prints and its exit code.
public class JobTests
{
    static readonly string Bin = AppContext.BaseDirectory;

    static (string Output, int Exit) Run(string dir, params string[] args)
    {
        var start = new ProcessStartInfo(Path.Combine(Bin, "RS232")) { WorkingDirectory = dir, RedirectStandardOutput = true };
        foreach (string arg in args)
        {
            start.ArgumentList.Add(arg);
        }
        using (var process = Process.Start(start))
        {
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (output, process.ExitCode);
        }
    }

    static string NewDir()
    {
        return Directory.CreateTempSubdirectory("rs232-").FullName;
    }

    [Fact]
    public void NoArgumentPrintsUsage()
    {
        var (output, exit) = Run(NewDir());
        Assert.Contains("*****Please after RS232.exe add command:", output);
        Assert.Contains("RS232.exe COM8 COLOR", output);
        Assert.Contains("RS232.exe COM8  \"VOLT 12;CURR 1.5 \"", output);
        Assert.Equal(1, exit);
    }

    [Fact]
    public void PortNameWithoutComIsRefused()
    {
        var (output, exit) = Run(NewDir(), "ttyS9", "COLOR");
        Assert.Contains("******* Your COM set is Wrong", output);
        Assert.Equal(1, exit);
    }
}
