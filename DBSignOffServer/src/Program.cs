/*
 * Starts the application in server or configuration mode. The first argument picks the mode,
 * registration is checked, and a named mutex then lets only one instance per mode open the main
 * form. Failed registration and a second instance end the process with distinct exit codes.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Security.Principal;
using System.Threading;
using ObdeTra.DBSignOff.Utilities;

public enum LaunchMode
{
    Server,
    Config
}

static class StartupController
{
    /// <summary>
    /// Held in a static field so the mutex stays referenced for the whole run.
    /// </summary>
    private static Mutex _instanceMutex;

    /// The main entry point for the application.
    [STAThread]
    private static void Main(string[] args)
    {
        // With no argument the mode is Server; an argument naming no LaunchMode member makes
        // Enum.Parse throw before any check runs.
        LaunchMode appType = args.Length > 0 ? (LaunchMode)Enum.Parse(typeof(LaunchMode), args[0]) : LaunchMode.Server;

        //Validate that the app is registered
        StartupController.CheckRegistration(appType);

        bool isNotPresent;
        // The mode is part of the name, so a Server and a Config instance can run together, but a
        // second copy of either exits with 100.
        string mutexName = "ObdeTra.DBSignOff.Server" + appType.ToString();
        _instanceMutex = new Mutex(true, mutexName, out isNotPresent);

        if (isNotPresent)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new MainForm(appType));
        }
        else
        {
            Environment.Exit(100);
        }

    }

    public static void CheckRegistration(LaunchMode appType)
    {
        // The checks run in order and the first failing one ends the process: 101 when
        // unregistered, 102 when the day limit has expired, 103 when the renewal date is past;
        // only Config mode shows a message first.
        RegistrationStatus regStatus = ProductInfo.GetRegStatus();
        if (!regStatus.IsRegistered)
        {
            if (appType == LaunchMode.Config)
            {
                MessageBox.Show("No Registration Key Was Found on This Computer.  This System Must Be Registered to Use ObdeTra Effective DBSignOff.", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            Environment.Exit(101);
        }
        else if (regStatus.IsDayLimitExpired)
        {
            if (appType == LaunchMode.Config)
            {
                MessageBox.Show("The Registration Key Has Expired.  Please Activate This Application to Continue Editing Configuration.", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            Environment.Exit(102);
        }
        else if (regStatus.IsRenewalDatePast)
        {
            if (appType == LaunchMode.Config)
            {
                MessageBox.Show("Your Update/Maintenance Agreement Has Expired.  The Application Will Continue to Function, but You No Longer Have Access to Updates or Technical Support.  Please Contact Us at info@vendor.example or (555) 010-0100 to Renew Your Update/Maintenance Agreement.", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            Environment.Exit(103);
        }
    }

}//Class
