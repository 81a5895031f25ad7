/*
 * Exercises the logging and message calls of GlobalData inside the environment from
 * CreateApplicationEnvironment, using the three command-line arguments in order.
 */
using System;
using RoboClientNS;

class Program
{
    // Usage: Example.exe MESSAGE WARNING ERROR
    static void Main(string[] args)
    {
        GlobalData.CreateApplicationEnvironment(() =>
        {
            GlobalData.WriteToLog(args[0]);
            try
            {
                // The nested causes make the logged entry cover each inner exception as well.
                throw new ApplicationException("outer", new InvalidOperationException("cause", new ArgumentException("cause of the cause")));
            }
            catch (Exception exception)
            {
                GlobalData.WriteToLog(exception);
            }
            GlobalData.GiveWarning(args[1]);
            GlobalData.GiveError(args[2]);
        });
    }
}
