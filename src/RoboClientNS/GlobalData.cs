/*
 * Holds process-wide helpers: a startup step that turns off the HTTP Expect: 100-continue
 * handshake before running a caller-supplied callback, append-only logging of messages and
 * exception chains to rcLog.txt beside the executable, and warning and error message boxes. The
 * message boxes use Polish captions when the UI culture name contains "pl". Both log writers share
 * one lock.
 */
using Global.Properties;
using RoboClientNS;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Forms;


namespace RoboClientNS
{
    public static class GlobalData   
    {
        public static void CreateApplicationEnvironment(UICallback uc)
        {
            // Set before the callback runs, so requests made from it skip the 100-continue
            // handshake.
            System.Net.ServicePointManager.Expect100Continue = false;      
            uc();
        }

        public delegate void UICallback();
      #region Logging
        static volatile object synchronizedLogAccess = new object();
        public static void WriteToLog(Exception exception)
        {
            // Both WriteToLog overloads lock this same object, so concurrent writers never
            // interleave lines or collide opening the file.
            lock (synchronizedLogAccess)
            {
                StreamWriter streamWriter = File.AppendText(Path.Combine(Application.StartupPath,@"rcLog.txt"));
                WriteException(streamWriter, exception, "");
                streamWriter.Close();
                streamWriter.Dispose();
            }
        }

        static void WriteException(StreamWriter writer, Exception exception, string prefix)
        {
            // A null exception ends the recursion through inner exceptions.
            if (exception == null) { return; }

            writer.WriteLine(DateTime.Now.ToString() + "\n\n##" + prefix +"TYPE>>\n" + exception.GetType().FullName +"\n\n##" + prefix +"MESSAGE>>\n" + exception.Message +
                                 "\n\n##" + prefix + "SOURCE>>\n" + exception.Source + "\n\n##" + prefix + "STACKTRACE>>\n" + exception.StackTrace);

            // Each nesting level adds to the prefix, so a second inner exception is labelled
            // "INNER_INNER_TYPE>>".
            if (exception.InnerException != null) { WriteException(writer, exception.InnerException, prefix + "INNER_"); }
        }
        public static void WriteToLog(string message)
        {

            lock (synchronizedLogAccess)
            {
                StreamWriter logFile = File.AppendText(Path.Combine(Application.StartupPath,@"rcLog.txt"));
                logFile.WriteLine(DateTime.Now.ToString() + " " + message);
                logFile.Close();
                logFile.Dispose();
            }
        }
        #endregion

        public static void GiveWarning(string warningText)
        {
            // This is a substring match on the culture name, so "pl-PL" selects the Polish
            // caption.
            if (System.Globalization.CultureInfo.CurrentUICulture.ToString().Contains("pl"))
            {
                MessageBox.Show(warningText, "RoboOstrzeżenie ", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                MessageBox.Show(warningText, "RoboWarning ", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        public static void GiveError(string errorText)
        {

            if (System.Globalization.CultureInfo.CurrentUICulture.ToString().Contains("pl"))
            {
                MessageBox.Show(errorText, "RoboBłąd ", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                MessageBox.Show(errorText, "RoboError ", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
  
}
