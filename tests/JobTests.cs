using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

// Each test runs the built RS232 as its users do: a process of its own with arguments, in a
// fresh working directory, and reads what it prints and its exit code. The device jobs put the
// stand-in of stubs/Device on a pseudo-terminal COM8 with socat, as the README does, and preload
// stubs/serial-lines.c into RS232 alone.
public class JobTests
{
    static readonly string Bin = AppContext.BaseDirectory;
    static readonly string SerialLines = Path.GetFullPath(Path.Combine(Bin, "../../../../stubs/Device/bin/serial-lines.so"));

    static (string Output, int Exit) Run(string dir, params string[] args)
    {
        var start = new ProcessStartInfo(Path.Combine(Bin, "RS232")) { WorkingDirectory = dir, RedirectStandardOutput = true };
        start.Environment["LD_PRELOAD"] = SerialLines;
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

    // Runs RS232 COM8 COMMAND against a fresh stand-in; Received is what the stand-in got, a
    // command a line. The stand-in ends when RS232 closes the port.
    static (string Output, int Exit, string Received) RunOnDevice(string command)
    {
        string dir = NewDir();
        var start = new ProcessStartInfo("socat") { WorkingDirectory = dir, RedirectStandardError = true };
        start.ArgumentList.Add("EXEC:dotnet " + Path.Combine(Bin, "Device.dll"));
        start.ArgumentList.Add("pty,raw,echo=0,link=COM8,wait-slave");
        using (var device = Process.Start(start))
        {
            while (!File.Exists(Path.Combine(dir, "COM8")) && !device.HasExited)
            {
                Thread.Sleep(50);
            }
            var (output, exit) = Run(dir, "COM8", command);
            if (!device.WaitForExit(5000))
            {
                device.Kill(true);
            }
            return (output, exit, device.StandardError.ReadToEnd());
        }
    }

    [Fact]
    public void NoArgumentPrintsUsage()
    {
        var (output, exit) = Run(NewDir());
        Assert.Contains("*****Please after RS232.exe add command:", output);
        Assert.Contains("RS232.exe COM8 COLOR", output);
        Assert.Contains("RS232.exe COM8  \"VOLT 12;CURR 1.5 \"", output);
        Assert.Equal(1, exit);

        // A port and no command gets the usage too, before the port is opened.
        (output, exit) = Run(NewDir(), "COM8");
        Assert.Contains("*****Please after RS232.exe add command:", output);
        Assert.Equal(1, exit);
    }

    [Fact]
    public void PortNameWithoutComIsRefused()
    {
        var (output, exit) = Run(NewDir(), "ttyS9", "COLOR");
        Assert.Contains("******* Your COM set is Wrong", output);
        Assert.Equal(1, exit);
    }

    [Fact]
    public void QuestionMarkPrintsHelp()
    {
        var (output, exit, received) = RunOnDevice("?");
        Assert.Contains("Please after exe add command: RS232.exe COLOR", output);
        Assert.Contains("GOOD LUCK", output);
        Assert.Equal(1, exit);
        Assert.Equal("", received);
    }

    [Fact]
    public void ColorReadsTheSensor()
    {
        var (output, exit, received) = RunOnDevice("COLOR");
        Assert.Contains("Read_offset=color\nReturn_value=120\nReturn_value=64\nReturn_value=32\n", output);
        Assert.Contains("Connection is GOOD", output);
        Assert.Equal(0, exit);
        Assert.StartsWith("COLOR\n", received);
    }

    [Fact]
    public void VoltAndCurrSetTheSupply()
    {
        var (output, exit, received) = RunOnDevice("VOLT 12;CURR 1.5");
        Assert.Contains("*******HP 6612 set done**********", output);
        Assert.Equal(0, exit);
        Assert.StartsWith("OUTPUT ON\nVOLT 12\nCURR 1.5\nMEAS VOLT?\n", received);
    }

    [Fact]
    public void CwResultReadsTheFrequencyOffset()
    {
        var (output, exit, received) = RunOnDevice("CWRESULT FREQOFF");
        Assert.Contains("Read_offset=-12.5\n", output);
        Assert.Contains("Connection is GOOD", output);
        Assert.Equal(0, exit);
        Assert.StartsWith("OPMD CWMEAS\nCWRESULT FREQOFF\n", received);
    }

    [Fact]
    public void OtherCommandWithoutReplyEndsWithNoReturn()
    {
        var (output, exit, received) = RunOnDevice("HELLO");
        Assert.Contains("*****No return back from RS232 Device ********", output);
        Assert.Equal(1, exit);
        // Sent again every 500 ms, with no line end between.
        Assert.StartsWith("HELLOHELLO", received);
    }
}
