/*
 * Runs the built tracker as a child process with a pseudo-terminal's slave path as its serial
 * port, writes sensor lines to the master side and typed keys to the child's stdin, and checks the
 * status lines the player prints on stdout. Each step waits for the expected text before sending
 * the next input.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Xunit;

// Each test runs the built program; a pseudo-terminal stands in for the sensor.
public class TrackerTests : IDisposable
{
    [DllImport("libc")] static extern int posix_openpt(int flags);
    [DllImport("libc")] static extern int grantpt(int fd);
    [DllImport("libc")] static extern int unlockpt(int fd);
    [DllImport("libc")] static extern IntPtr ptsname(int fd);

    /// <summary>
    /// A 90° turn about Y gives (0, sin 45°, 0, cos 45°), shown to five places with the German
    /// locale's comma decimals.
    /// </summary>
    const string Turned = "(0,00000, 0,70711, 0,00000, 0,70711)";
    FileStream sensor;
    string port;
    Process program;

    public TrackerTests()
    {
        int fd = posix_openpt(0x102); // O_RDWR | O_NOCTTY
        grantpt(fd);
        unlockpt(fd);
        port = Marshal.PtrToStringAnsi(ptsname(fd));
        // Buffer size 1 makes each Send reach the terminal at once.
        sensor = new FileStream(new SafeFileHandle(fd, true), FileAccess.Write, 1);
    }

    public void Dispose() => program.Kill();

    void Start(string portName, string expected)
    {
        var start = new ProcessStartInfo("dotnet", new[] { typeof(Tracker).Assembly.Location, portName });
        start.RedirectStandardInput = start.RedirectStandardOutput = true;
        start.Environment["LC_ALL"] = "de"; // comma decimals
        program = Process.Start(start);
        // The connect messages end with the port name.
        Expect(expected + portName);
    }

    void Send(string line) => sensor.Write(System.Text.Encoding.ASCII.GetBytes(line + "\n"));

    // Fails if the program ends or stays silent before showing the text.
    void Expect(string text)
    {
        string line;
        // Each read waits at most 20 seconds, and a null line means stdout has closed.
        do line = program.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(20)).Result;
        while (line != null && !line.Contains(text));
        Assert.NotNull(line);
    }

    [Fact]
    public void ConnectFailsOnMissingPort() => Start("/dev/no-such-port", "Error opening serial port ");

    [Fact]
    public void ConnectAndTrack()
    {
        Start(port, "Ready for input on ");
        Send("0,90.0,0");
        Expect("data received " + Turned);
        Send("1,2");
        Expect("data format incorrect! " + Turned);
    }

    [Fact]
    public void Recalibrate()
    {
        Start(port, "Ready for input on ");
        Send("0,90,0");
        Expect(Turned);
        program.StandardInput.WriteLine("space");
        // After recalibrating at 90°, the test expects the identity rotation, and then a 180°
        // reading to show as Turned.
        Expect("data received (0,00000, 0,00000, 0,00000, 1,00000)");
        Send("0,180,0");
        Expect("data received " + Turned);
    }

    [Fact]
    public void Quit()
    {
        Start(port, "Ready for input on ");
        program.StandardInput.WriteLine("escape");
        Assert.True(program.WaitForExit(20000));
        Assert.Equal(0, program.ExitCode);
    }
}
