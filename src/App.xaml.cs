/*
 * Chooses a startup path from the current user's Windows role before any window opens.
 * Administrators try to take a named mutex; if another process already holds it, this launch finds
 * same-named processes in the same session, brings their main windows forward and exits. Guests
 * take the same mutex but always open the guest window. Other users relaunch the executable
 * through the elevation verb, and this process ends without showing a window.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using System.Management;
using System.Windows.Controls;
using System.Runtime.InteropServices;

namespace UsbCharge
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Both the administrator and guest paths use this name, so a copy started on either path
        /// makes a later administrator launch defer to it.
        /// </summary>
        static readonly string MutexName = "USB-Charge-V2.0-UI-B04DB1F5-F0EC-444d-B0CA-3032461F9DBD";

        #region API IMport
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int SetForegroundWindow(IntPtr hwnd);

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int SetActiveWindow(IntPtr hwnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImportAttribute("user32.dll")]
        [return: MarshalAsAttribute(UnmanagedType.Bool)]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        #endregion

        [STAThread]
        static void Main(string[] args)
        {
            App app = new App();
            app.InitializeComponent();

            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            if (principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                bool createdNew;
                // Requests initial ownership; createdNew comes back false when another process
                // already created this mutex.
                System.Threading.Mutex single = new Mutex(true, MutexName, out createdNew);
                if (!createdNew)
                {
                    Process currentProcess = Process.GetCurrentProcess();
                    var processes = Process.GetProcessesByName(currentProcess.ProcessName);

                    foreach (Process process in processes)
                    {
                        // Skips this process and any process running in another session.
                        if (process.Id != currentProcess.Id && process.SessionId == currentProcess.SessionId)
                        {
                            // Show command 1 displays the window normally, restoring it if
                            // minimized, before it is raised.
                            ShowWindowAsync(process.MainWindowHandle, 1);
                            SetForegroundWindow(process.MainWindowHandle);
                            SetActiveWindow(process.MainWindowHandle);
                        }
                    }
                    // Exits without running the app, leaving the existing copy as the only one.
                    Environment.Exit(0);
                }
                else
                {
                    MainWindow main = new MainWindow();
                    app.Run(main);
                    // Run blocks until the application shuts down, so the mutex is held for the
                    // whole session.
                    single.ReleaseMutex();
                }
            }
            else if (principal.IsInRole(WindowsBuiltInRole.Guest))
            {
                bool createdNew;
                System.Threading.Mutex single = new Mutex(true, MutexName, out createdNew);
                // The guest window opens even when another copy holds the mutex; only a mutex
                // this process created, and so owns, is released.
                GuestWindow guest = new GuestWindow();
                app.Run(guest);
                if (createdNew)
                    single.ReleaseMutex();
            }
            else
            {
                Process p = new Process();
                // Builds the path from the running module's folder rather than the working
                // directory.
                p.StartInfo.FileName = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\UsbCharge.exe";
                p.StartInfo.Arguments = "0";
                p.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
                p.StartInfo.UseShellExecute = true;
                // If the user declines the elevation prompt, Start throws; the exception is
                // caught, so this process exits with nothing shown.
                p.StartInfo.Verb = "runas";
                try
                {
                    p.Start();
                }
                catch (Exception)
                {
                }
            }
        }
    }

    public enum LogType
    {
        /// <summary>
        /// Info is fixed at 0, so Warning and Error take 1 and 2.
        /// </summary>
        Info = 0,
        Warning,
        Error
    }
}
