/*
 * Checks GlobalData through its visible effects: what it appends to rcLog.txt in the startup
 * folder, the ServicePointManager setting inside CreateApplicationEnvironment, and the captions of
 * the boxes from GiveWarning and GiveError. Logged reads only the bytes a call adds to the log, so
 * earlier entries cannot affect a result. CaptionOf relies on a WinForms timer firing while the
 * box is open, reading and closing the first open form.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using RoboClientNS;
using Xunit;

public class GlobalDataTests
{
    static readonly string LogPath = Path.Combine(Application.StartupPath, "rcLog.txt");

    // What the call appends to the log.
    static string Logged(Action write)
    {
        // A missing log counts as zero bytes, so the first write of a run comes back whole.
        int before = File.Exists(LogPath) ? (int)new FileInfo(LogPath).Length : 0;
        write();
        byte[] log = File.ReadAllBytes(LogPath);
        // The cut is by byte offset, so multi-byte UTF-8 text in earlier entries cannot shift it;
        // for example, 120 bytes before and 175 after returns the last 55.
        return Encoding.UTF8.GetString(log, before, log.Length - before);
    }

    // The caption of the box that the call opens.
    static string CaptionOf(Action show)
    {
        string caption = null;
        using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
        {
            // Ticks are dispatched by the message loop while the box is open, so the handler can
            // close the box and let show return.
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    caption = form.Text;
                    // Stopping the timer before closing keeps a later tick from closing any other
                    // form.
                    timer.Stop();
                    form.Close();
                    return;
                }
            };
            timer.Start();
            show();
        }
        return caption;
    }

    [Fact]
    public void CreateApplicationEnvironmentRunsTheCallbackWithExpect100ContinueOff()
    {
        // Starting from true means the assertion passes only if the environment turns the setting
        // off.
        ServicePointManager.Expect100Continue = true;
        bool? expect100Continue = null;
        GlobalData.CreateApplicationEnvironment(() => expect100Continue = ServicePointManager.Expect100Continue);
        // Assert.False also fails on a null bool?, so this checks that the callback ran.
        Assert.False(expect100Continue);
    }

    [Fact]
    public void WriteToLogWritesTheExceptionAndEachCauseUnderALongerPrefix()
    {
        Exception exception = null;
        try { throw new ApplicationException("outer", new InvalidOperationException("cause", new ArgumentException("root"))); }
        catch (Exception caught) { exception = caught; }
        string log = Logged(() => GlobalData.WriteToLog(exception));
        // Each level of nesting adds INNER_ to the prefixes.
        Assert.Contains("##TYPE>>\nSystem.ApplicationException\n\n##MESSAGE>>\nouter", log);
        Assert.Contains(nameof(WriteToLogWritesTheExceptionAndEachCauseUnderALongerPrefix), log);
        Assert.Contains("##INNER_TYPE>>\nSystem.InvalidOperationException\n\n##INNER_MESSAGE>>\ncause", log);
        Assert.Contains("##INNER_INNER_TYPE>>\nSystem.ArgumentException\n\n##INNER_INNER_MESSAGE>>\nroot", log);
    }

    [Fact]
    public void WriteToLogOfANullExceptionWritesNothing()
    {
        Assert.Equal("", Logged(() => GlobalData.WriteToLog((Exception)null)));
    }

    [Fact]
    public void WriteToLogWritesTheMessageAfterTheTimestampAndOneSpace()
    {
        // TrimEnd drops the line ending, so the message must be the last text of the entry.
        string line = Logged(() => GlobalData.WriteToLog("5 retries")).TrimEnd();
        Assert.EndsWith(" 5 retries", line);
        // Everything before the space must parse as a date in the current culture.
        Assert.True(DateTime.TryParse(line.Substring(0, line.Length - " 5 retries".Length), out _));
    }

    [Fact]
    public void MessagesAndExceptionsWrittenFromSeveralThreadsAllReachTheLog()
    {
        string marker = Guid.NewGuid().ToString();
        // Half the calls log plain messages and half log exceptions, all carrying one fresh GUID,
        // so exactly 200 matches means no entry was lost.
        string log = Logged(() => Parallel.For(0, 200, i =>
        {
            if (i % 2 == 0) { GlobalData.WriteToLog(marker); }
            else { GlobalData.WriteToLog(new Exception(marker)); }
        }));
        Assert.Equal(200, Regex.Matches(log, marker).Count);
    }

    [Theory]
    [InlineData("en-US", "RoboWarning ", "RoboError ")]
    [InlineData("pl-PL", "RoboOstrzeżenie ", "RoboBłąd ")]
    public void GiveWarningAndGiveErrorAreCaptionedForTheUICulture(string culture, string warning, string error)
    {
        CultureInfo previous = Thread.CurrentThread.CurrentUICulture;
        // The captions follow CurrentUICulture and keep a trailing space. The culture is restored
        // in finally so later tests on this thread are unaffected.
        Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
        try
        {
            Assert.Equal(warning, CaptionOf(() => GlobalData.GiveWarning("Disk almost full")));
            Assert.Equal(error, CaptionOf(() => GlobalData.GiveError("Connection lost")));
        }
        finally
        {
            Thread.CurrentThread.CurrentUICulture = previous;
        }
    }
}
