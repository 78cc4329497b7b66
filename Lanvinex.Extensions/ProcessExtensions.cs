/*
 * Extension and helper methods that inspect and drive Windows processes. WMI queries on
 * Win32_Process read command lines and parent ids. Win32 calls through NativeMethods enumerate a
 * process's top-level windows, send or post messages to them, read focused-control text and walk
 * parent chains. Polling loops block the calling thread with Thread.Sleep while waiting for a
 * process to stop using CPU or for a screen pixel to change, taking their interval and cycle
 * limits from WaitIdleParamsTimer and CpuIdleParams. WindowHandles enumerates windows afresh on
 * every call, so every helper built on it sees the windows present at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Drawing;
using System.Windows.Forms;
using System.Runtime;
using System.Runtime.InteropServices;

using System.Diagnostics;
using System.Threading;

using System.Management;
using System.ComponentModel;

namespace Lanvinex.Extensions {
    public static class ProcessExtensions {
        /// <summary>
        /// Its result is ignored by the caller, so a failed call leaves the point at (0,0).
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
        private static extern bool GetCursorPos(ref Point lpPoint);


        /// <summary>
        /// Splits the WMI command line on the module name and returns the trimmed text after its
        /// first occurrence; for 'C:\x\app.exe -a 1' this is '-a 1'. If the name with its extension
        /// is absent, the bare name 'app' is tried, and if the name appears again in the arguments,
        /// only the text up to that repeat is returned.
        /// </summary>
        public static string GetCommandLineArgs(this Process process) {
            string commandLine = GetCommandLine(process);
            string processFileName = process.MainModule.ModuleName;

            if (!commandLine.Contains(processFileName))
                processFileName = System.IO.Path.GetFileNameWithoutExtension(processFileName);

            if (commandLine.Length > processFileName.Length && commandLine.Contains(processFileName)) {
                return commandLine.Split(processFileName)[1].Trim();
            }

            return string.Empty;
        }


        /// <summary>
        /// SingleOrDefault yields null when no Win32_Process row matches, for example when the
        /// process has already exited, and that null ends as an empty string.
        /// </summary>
        public static string GetCommandLine(this Process process) {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT CommandLine FROM Win32_Process WHERE ProcessId = " + process.Id))
                using (ManagementObjectCollection objects = searcher.Get()) {
                    string commandLine = objects.Cast<ManagementBaseObject>().SingleOrDefault()?["CommandLine"]?.ToString();

                    if (!string.IsNullOrEmpty(commandLine))
                        commandLine = commandLine.RemoveDupleQuotes();

                    return (commandLine ?? string.Empty).Trim();
                }
        }


        /// <summary>
        /// Produces the same two values as GetCommandLine and GetCommandLineArgs while making a
        /// single WMI query.
        /// </summary>
        public static void GetCommandLineAndArgs(this Process process, out string commandLine, out string commandArgs) {
            string line = string.Empty;
            string arguments = string.Empty;

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT CommandLine FROM Win32_Process WHERE ProcessId = " + process.Id))
                using (ManagementObjectCollection objects = searcher.Get()) {
                    line = objects.Cast<ManagementBaseObject>().SingleOrDefault()?["CommandLine"]?.ToString();

                    if (!string.IsNullOrEmpty(line))
                        line = line.RemoveDupleQuotes();

                    line = (line ?? string.Empty).Trim();

                    string processFileName = process.MainModule.ModuleName;

                    if (!line.Contains(processFileName))
                        processFileName = System.IO.Path.GetFileNameWithoutExtension(processFileName);

                    if (line.Length > processFileName.Length && line.Contains(processFileName)) {
                        arguments = line.Split(processFileName)[1].Trim();
                    }
                }

            commandLine = line;
            commandArgs = arguments;
        }


        /// <summary>
        /// Reads ParentProcessId through WMI and opens that id; any failure, including a missing
        /// row or a parent that has exited, returns null.
        /// </summary>
        public static Process GetParentProcess(this Process process) {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ParentProcessId FROM Win32_Process WHERE ProcessId = " + process.Id))
                using (ManagementObjectCollection objects = searcher.Get()) {
                    string parentId = objects.Cast<ManagementBaseObject>().SingleOrDefault()?["ParentProcessId"]?.ToString();

                    try {
                        parentId = parentId.RemoveDupleQuotes();

                        return Process.GetProcessById(Convert.ToInt32(parentId));

                    } catch {
                        return null;
                    }
                }
        }


        public static int GetGDIObjects(this Process process) {
            // GetGuiResources flag 0 counts the GDI objects held by the process, and
            // GetUserObjects passes 1 to count USER objects.
            return NativeMethods.GetGuiResources(process.Handle, 0);
        }


        public static int GetUserObjects(this Process process) {
            return NativeMethods.GetGuiResources(process.Handle, 1);
        }


        /// <summary>
        /// Busca o percentual de uso de CPU para o processo
        /// </summary>
        /// <param name="proc">Objeto de processo a ser checado</param>
        [Description("Busca o percentual de uso de CPU para o processo")]
        public static double GetCpuUsage(this Process proc) {
            // Samples total processor time before and after a 100 ms sleep and divides the
            // difference by the elapsed wall time, so 25 ms of CPU over 100 ms gives 25. The value
            // is not divided by the processor count, so two busy threads can give about 200.
            // Convert.ToInt32 rounds the result to a whole number, and any exception returns -1.
            try {
                DateTime startTime = DateTime.Now;
                double startCpuUsage = proc.TotalProcessorTime.TotalMilliseconds;

                Thread.Sleep(100);

                proc.Refresh();

                DateTime endTime = DateTime.Now;
                double endCpuUsage = proc.TotalProcessorTime.TotalMilliseconds;

                double totalMsPassed = (endTime - startTime).TotalMilliseconds;
                double totalMsUsedByCPU = endCpuUsage - startCpuUsage;

                return Convert.ToInt32((100.0 / totalMsPassed) * totalMsUsedByCPU);

            } catch {
                return -1;
            }
        }


        /// <summary>
        /// Polling interval in milliseconds for the wait loops. The setter raises values below 15
        /// to 15, but the int constructor writes the field directly, so new WaitIdleParamsTimer(5)
        /// keeps 5.
        /// </summary>
        public class WaitIdleParamsTimer {
            private int sleep;


            [Description("Número de milisegundos que irá aguardar entre os ciclos de verificação do percentual de uso da CPU. Mínimo 15 e padrão 30")]
            public int Sleep {
                get {
                    return sleep;
                }
                set {
                    sleep = value >= 15 ? value : 15;
                }
            }


            public WaitIdleParamsTimer(int sleep) {
                this.sleep = sleep;
            }


            public WaitIdleParamsTimer() {
                this.sleep = 30;
            }
        }


        /// <summary>
        /// Delegate do evento de processo ocioso
        /// </summary>
        public delegate void IdleEvent();


        /// <summary>
        /// Adds the number of consecutive zero-CPU readings that WaitForCpuIdle needs. The
        /// two-argument constructor goes through the Cycles setter, so an ok below 8 becomes 8,
        /// while its sleep reaches the base field unclamped. The defaults are 30 ms and 12 cycles.
        /// </summary>
        public class CpuIdleParams : WaitIdleParamsTimer {
            private int cycles;


            [Description("Número de ciclos sem uso de CPU para entender que o processo está ocioso. Mínimo 8 e padrão 12")]
            public int Cycles {
                get {
                    return cycles;
                }
                set {
                    cycles = value >= 8 ? value : 8;
                }
            }


            public CpuIdleParams(int sleep, int ok)
                : base(sleep) {
                this.Cycles = ok;
            }


            public CpuIdleParams()
                : base() {
                this.cycles = 12;
            }
        }


        /// <summary>
        /// Busca o percentual de uso de CPU para todas as instâncias do processo pelo nome
        /// </summary>
        /// <param name="proc">Objeto de processo a ser checado</param>
        [Description("Busca o percentual de uso de CPU para todas as instâncias do processo pelo nome")]
        public static double GetCpuUsageByName(this Process proc, CpuIdleParams param) {
            // The first NextValue only starts the measurement. The second, taken after param.Sleep
            // milliseconds, is the processor time over that interval, rounded to one decimal. Only
            // Sleep is read from param, and any failure returns -1.
            try {
                using (PerformanceCounter pc = new PerformanceCounter($"Process", $"% Processor Time", proc.ProcessName)) {
                    pc.NextValue();
                    System.Threading.Thread.Sleep(param.Sleep);

                    return Math.Round(pc.NextValue(), 1);
                }

            } catch {
                return -1;
            }
        }


        /// <summary>
        /// Espera até a CPU entrar em modo ocioso para esse processo. Retornará false quando acontecer um timeout
        /// </summary>
        /// <param name="proc">Processo a ser avaliado</param>
        [Description("Espera até a CPU entrar em modo ocioso para esse processo. Retornará false quando acontecer um timeout")]
        public static bool WaitForCpuIdle(this Process proc, CpuIdleParams param) {
            // Each pass sleeps param.Sleep and then calls GetCpuUsage, which itself blocks 100 ms.
            // A reading of exactly 0 extends the run of idle readings, and anything else,
            // including the -1 error value, resets it. With the defaults, success needs 12
            // consecutive zero readings, so it takes at least 12 × (30 + 100) = 1560 ms.
            int tick = 0;
            int ok = 0;
            // The timeout is param.Sleep × 10000 and is compared with tick × param.Sleep, so the
            // loop ends after 10000 passes whatever the interval; time spent inside GetCpuUsage is
            // not counted.
            float timeout = GetTimeOutByTicks(param.Sleep);

            do {
                System.Threading.Thread.Sleep(param.Sleep);
                tick++;

                if (proc.GetCpuUsage() == 0)
                    ok++;
                else
                    ok = 0;

                if (ok >= param.Cycles)
                    return true;

            } while (tick * param.Sleep < timeout);

            return false;
        }


        /// <summary>
        /// Recupera a quantidade de ticks para o timeout
        /// </summary>
        /// <param name="sleep">Tempo de espera em milisegundos</param>
        private static float GetTimeOutByTicks(int sleep) {
            // sleep × 1000 / 0.1 equals sleep × 10000, for example 300000 for a 30 ms interval.
            return sleep * 1000 / 0.1f;
        }


        /// <summary>
        /// Aguarda o processo até que a cor do pixel onde o mouse está posicionado mude
        /// </summary>
        /// <param name="proc">Processo a ser avaliado</param>
        [Description("Aguarda o processo até que a cor do pixel onde o mouse está posicionado mude")]
        public static bool WaitForChangeColor(this Process proc) {
            // Uses the cursor position at the moment of the call and the default 30 ms interval. A
            // cursor at (0,0), or a failed GetCursorPos, makes the call return false at once,
            // because the overload rejects Point.Empty.
            Point location = new Point();
            GetCursorPos(ref location);

            return WaitForChangeColor(proc, location, new WaitIdleParamsTimer());
        }


        /// <summary>
        /// Aguarda o processo até que a cor de um determinado pixel mude
        /// </summary>
        /// <param name="proc">Processo a ser avaliado</param>
        [Description("Aguarda o processo até que a cor de um determinado pixel mude")]
        public static bool WaitForChangeColor(this Process proc, Point location, WaitIdleParamsTimer param) {
            // Point.Empty is (0,0), so that pixel can never be watched.
            if (location == Point.Empty)
                return false;

            // The color read now is the baseline, and any later read that compares unequal ends
            // the wait with true.
            Color firstColor = location.GetColorAt();
            float timeout = GetTimeOutByTicks(param.Sleep);
            int tick = 0;

            while (true) {
                System.Threading.Thread.Sleep(param.Sleep);
                tick++;

                Color colorAt = location.GetColorAt();

                if (colorAt != firstColor)
                    return true;

                // With the 10000-tick limit, the wait gives up after about 300 s at the default 30
                // ms interval.
                if (tick * param.Sleep >= timeout)
                    return false;

                // Pumping messages keeps a Windows Forms UI on the calling thread responsive
                // during the wait, and also lets its event handlers run before the next poll.
                Application.DoEvents();
            }
        }


        /// <summary>
        /// Envia uma mensagem SENDMESSAGE para o processo
        /// </summary>
        public static IntPtr SendMessageOtherProcess(this Process p, IntPtr handle, uint msg, IntPtr WParam, IntPtr LParam) {
            // SendMessage waits until the thread of the window behind handle has processed the
            // message, then returns that window's result.
            return NativeMethods.SendMessage(handle, msg, WParam, LParam);
        }


        /// <summary>
        /// Envia uma mensagem POSTMESSAGE para o processo
        /// </summary>
        public static bool PostMessageOtherProcess(this Process p, IntPtr handle, uint msg, IntPtr WParam, IntPtr LParam) {
            // PostMessage only queues the message and returns whether queuing succeeded.
            return NativeMethods.PostMessage(handle, msg, WParam, LParam);
        }


        /// <summary>
        /// Envia uma mensagem SENDMESSAGE para o processo
        /// </summary>
        public static IntPtr SendMessage(this Process p, out IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam) {
            // Busca os handles para esse thread do processo
            hwnd = p.WindowHandles().FirstOrDefault();

            // The first handle in enumeration order is used and reported through hwnd; when the
            // process has no windows, both hwnd and the result are IntPtr.Zero.
            if (hwnd != IntPtr.Zero) {
                return NativeMethods.SendMessage(hwnd, msg, wParam, lParam);
            }

            return IntPtr.Zero;
        }


        /// <summary>
        /// Envia uma mensagem POSTMESSAGE para o processo
        /// </summary>
        public static bool PostMessage(this Process p, out IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam) {
            // Busca os handles para esse thread do processo
            hwnd = p.WindowHandles().FirstOrDefault();

            // Returns false without posting when the process has no top-level window.
            return (hwnd != IntPtr.Zero ? NativeMethods.PostMessage(hwnd, msg, wParam, lParam) : false);
        }

        public static bool PostThreadMessage(this Process p, uint msg, IntPtr wParam, IntPtr lParam, bool ensureTargetThreadHasWindow = true) {
            uint threadId = 0;

            // Thread messages need a thread with a message queue, which a thread that owns a
            // window has. With this flag set, the thread of the first window is used, and a
            // process without windows gives false; otherwise the first entry of Threads is used as
            // it is.
            if (ensureTargetThreadHasWindow) {
                // Now populate threadId
                IntPtr first = p.WindowHandles().FirstOrDefault();

                uint processId;
                if (first != IntPtr.Zero) {
                    threadId = NativeMethods.GetWindowThreadProcessId(first, out processId);
                }

            } else {
                threadId = (uint)p.Threads[0].Id;
            }

            return (threadId != 0 ? NativeMethods.PostThreadMessage(threadId, msg, wParam, lParam) : false);
        }

        /// <summary>
        /// Busca os handles do processo
        /// </summary>
        public static IEnumerable<IntPtr> WindowHandles(this Process process) {
            // EnumThreadWindows reports the top-level windows of each thread, and the callback
            // returns true to keep enumerating. The list is a snapshot built on every call, so
            // repeated calls can differ as windows open and close.
            List<IntPtr> handles = new List<IntPtr>();

            foreach (ProcessThread thread in process.Threads)
                NativeMethods.EnumThreadWindows((uint)thread.Id, (hWnd, lParam) => { handles.Add(hWnd); return true; }, IntPtr.Zero);

            return handles;
        }

        /// <summary>
        /// Re-enumerates all windows on each call; an index outside the current list returns
        /// IntPtr.Zero.
        /// </summary>
        public static IntPtr WindowHandlesByIndex(this Process process, int index) {
            try {
                return process.WindowHandles().ToList()[index];
            } catch {
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Any failure during enumeration gives 0.
        /// </summary>
        public static int WindowHandlesCount(this Process process) {
            try {
                return process.WindowHandles().ToList().Count;
            } catch {
                return 0;
            }
        }


        /// <summary>
        /// Retorna o texto do controle com o foco atual
        /// </summary>
        public static string GetTextFromFocus(this Process process) {
            const uint WM_GETTEXT = 0x000D;

            // GetFocus reports the focused window attached to the calling thread's input queue,
            // and both the length and the text are read from that window.
            int length = process.GetTextFromFocusLength();

            // A length of zero or less returns an empty string without sending a second message.
            if (length <= 0)
                return string.Empty;

            // Instância do 'StringBuilder'
            StringBuilder sbTitle = new StringBuilder(length + 1);

            // WM_GETTEXTLENGTH excludes the terminating null, so text 'abc' gives 3 and the buffer
            // is sized for 4.
            NativeMethods.SendMessage(NativeMethods.GetFocus(), WM_GETTEXT, length + 1, sbTitle);

            return sbTitle.ToString();
        }


        /// <summary>
        /// Retorna o tamanho do texto para o controle que está com o foco atual
        /// </summary>
        public static int GetTextFromFocusLength(this Process process) {
            const uint WM_GETTEXTLENGTH = 0x000E;

            return (int)NativeMethods.SendMessage(NativeMethods.GetFocus(), WM_GETTEXTLENGTH, IntPtr.Zero, IntPtr.Zero);
        }


        /// <summary>
        /// Preenche a lista com as classes das janelas do processo
        /// </summary>
        public static void GetWindowHandlesClassNames(this Process process, ref List<string> classNames) {
            // The list is cleared first, so after a swallowed exception it holds only the names
            // gathered so far.
            classNames.Clear();

            try {
                // The count and each index lookup enumerate windows separately, so a window that
                // vanishes in between yields IntPtr.Zero from WindowHandlesByIndex.
                int count = process.WindowHandlesCount();

                StringBuilder sb = new StringBuilder();
                // Setting Length to 100 gives the builder room for the name; GetClassName writes
                // at most 99 characters plus the terminator.
                sb.Length = 100;

                if (count > 0) {
                    for (int index = 0; index < count; index++) {
                        NativeMethods.GetClassName(process.WindowHandlesByIndex(index), sb, 100);

                        // Empty names are skipped, and duplicates are kept.
                        if (!string.IsNullOrEmpty(sb.ToString()))
                            classNames.Add(sb.ToString());
                    }
                }

            } catch { }
        }

        /// <summary>
        /// When sourceWindowHande belongs to the calling thread, attaching its input queue to the
        /// foreground window's thread lets GetFocus, which reads the calling thread's queue, return
        /// the control focused in the foreground window. The queues are detached right afterwards
        /// so their input is processed separately again.
        /// </summary>
        public static IntPtr GetFocusedControlInActiveWindow(this Process process, IntPtr sourceWindowHande) {
            IntPtr wnd = NativeMethods.GetForegroundWindow();
            IntPtr procThreadId = NativeMethods.GetWindowThreadProcessId(wnd, IntPtr.Zero);
            IntPtr hThreadId = NativeMethods.GetWindowThreadProcessId(sourceWindowHande, IntPtr.Zero);

            NativeMethods.AttachThreadInput(procThreadId, hThreadId, true);
            IntPtr pFocused = NativeMethods.GetFocus();
            NativeMethods.AttachThreadInput(procThreadId, hThreadId, false);

            return pFocused;
        }


        /// <summary>
        /// Walks GetParent upward, adding each ancestor once. When no parent remains, the handle
        /// itself is added, which is either the topmost ancestor already in the list or, for a
        /// top-level start, the only entry. For H inside P inside top-level R the list becomes P,
        /// R; for a top-level H it is just H.
        /// </summary>
        public static void GetParents(this Process process, IntPtr handle, ref List<IntPtr> parents) {
            IntPtr parentHandle = NativeMethods.GetParent(handle);

            if (parentHandle != IntPtr.Zero) {
                if (parents.IndexOf(parentHandle) == -1)
                    parents.Add(parentHandle);

                process.GetParents(parentHandle, ref parents);

            } else {
                if (parents.IndexOf(handle) == -1)
                    parents.Add(handle);
            }
        }



        /// <summary>
        /// A top-level handle counts as its own parent here, because GetParents puts it in the
        /// list.
        /// </summary>
        public static bool InParents(this Process process, IntPtr handle, IntPtr handleParent) {
            List<IntPtr> parents = new List<IntPtr>();
            process.GetParents(handle, ref parents);

            return parents.IndexOf(handleParent) > -1;
        }


        public static IntPtr GetParentOwner(this Process process, IntPtr handle) {
            List<IntPtr> parents = new List<IntPtr>();
            process.GetParents(handle, ref parents);

            // The last entry is the topmost window reached by GetParents.
            return parents.Count <= 0 ? IntPtr.Zero : parents[parents.Count - 1];
        }


        public static Form GetCurrentFormInMDI(this Process process) {
            // Works from the main window of the current process. Control.FromHandle gives null
            // when that handle is not a control of this process, and null is then returned. An MDI
            // container yields its active child, or itself when no child is active.
            IntPtr handle = Process.GetCurrentProcess().MainWindowHandle;
            Form parent = (Form)Control.FromHandle(handle);

            if (parent != null) {
                Form actualForm = parent.IsMdiContainer ? parent.ActiveMdiChild : parent;

                if (actualForm == null) return parent;
                return actualForm;
            }

            return (Form)Control.FromHandle(handle);
        }


        public static Form GetFormFromMainWindow(this Process process) {
            IntPtr handle = Process.GetCurrentProcess().MainWindowHandle;
            Control control = Control.FromHandle(handle);

            // Returns null unless the main window maps to a Form in this process.
            if (control is Form)
                return (Form)control;

            return null;
        }


        public static bool MainWindowInForeground(this Process process) {
            // Compares the process's main window with the system foreground window.
            return process.MainWindowHandle == NativeMethods.GetForegroundWindow();
        }


        public static List<Process> GetProcessesByMainModuleFileName(string mainModuleFileName) {
            List<Process> found = new List<Process>();

            foreach (Process process in Process.GetProcesses()) {
                try {
                    // Matches the full path with a case-sensitive ordinal comparison; processes
                    // whose MainModule cannot be read throw and are skipped.
                    if (process.MainModule.FileName.Equals(mainModuleFileName))
                        found.Add(process);
                } catch { }
            }

            return found;
        }

        /// <summary>
        ///  Check to see if a previous instance of the application process is already running.
        /// </summary>
        /// <returns>true if previous instance found, false otherwise</returns>
        public static bool CheckSingleInstance(this Process process) {
            return CheckSingleInstance(process, string.Empty);
        }

        public static bool CheckSingleInstance(this Process process, bool checkCommadLineArgs) {
            // Empty window text skips the FindWindow lookup and goes straight to the process scan.
            return CheckSingleInstance(process, string.Empty, checkCommadLineArgs);
        }


        public static bool CheckSingleInstance(this Process process, string mainWindowText) {
            return CheckSingleInstance(process, mainWindowText, false);
        }


        /// <summary>
        /// Check to see if a previous instance of the application process is already running.
        /// </summary>
        /// <param name="mainWindowText">Text to search in main window</param>
        /// <returns>true if previous instance found, false otherwise</returns>
        public static bool CheckSingleInstance(this Process process, string mainWindowText, bool checkCommadLineArgs) {
            IntPtr hWnd = IntPtr.Zero;

            // A window whose title exactly matches mainWindowText is restored and brought to the
            // front first, and the method returns true.
            if (!string.IsNullOrEmpty(mainWindowText))
                hWnd = NativeMethods.FindWindow(null, mainWindowText);

            if (hWnd != IntPtr.Zero) {
                NativeMethods.ShowWindow(hWnd, NativeMethods.ShowWindowCommands.Restore);
                NativeMethods.SetForegroundWindow(hWnd);
                return true;
            }

            // Otherwise, the first same-name process of the current user other than process is
            // restored and brought forward, returning true; when there is no such process, the
            // result is false.
            foreach (Process p in GetProcessByName(process.ProcessName, Environment.UserName)) {
                if (p.Id != process.Id) {
                    NativeMethods.ShowWindow(p.MainWindowHandle, NativeMethods.ShowWindowCommands.Restore);
                    NativeMethods.SetForegroundWindow(p.MainWindowHandle);
                    return true;
                }
            }

            return false;
        }


        /// <summary> 
        ///  Gets the user name of the owner of the process. 
        /// </summary> 
        /// <param name="process">The process to get the owner from.</param> 
        /// <returns>The user name of the owner of the process.</returns> 
        public static string GetUserName(this Process process) {
            // The Idle process is skipped. The name comes from WTS_USER_NAME for the process's
            // session, so every process in one session reports that session's user, and a failed
            // query gives an empty string.
            if (process.ProcessName == "Idle")
                return string.Empty;

            IntPtr hServer = NativeMethods.WTS_CURRENT_SERVER_HANDLE;

            IntPtr buffer;
            IntPtr length;

            if (NativeMethods.WTSQuerySessionInformationW(hServer, process.SessionId, NativeMethods.WTS_USER_NAME, out buffer, out length)) {
                string userName = Marshal.PtrToStringUni(buffer);
                // The string is copied before WTSFreeMemory releases the buffer.
                NativeMethods.WTSFreeMemory(buffer);
                return userName;
            } else {
                return string.Empty;
            }
        }

        public static Process[] GetProcessByName(string processName, string userName) {
            // Both names are lowered before comparing, so the user match ignores case, and each
            // candidate process costs one session query; the overloads below apply the same
            // filter.
            return Process.GetProcessesByName(processName)
                .Where(p => GetUserName(p).ToLower().Equals(userName.ToLower())).ToArray();
        }

        public static Process[] GetProcessByName(string processName, string machineName, string userName) {
            return Process.GetProcessesByName(processName, machineName)
                .Where(p => GetUserName(p).ToLower().Equals(userName.ToLower())).ToArray();
        }

        public static Process[] GetProcesses(string machineName, string userName) {
            return Process.GetProcesses(machineName)
                .Where(p => GetUserName(p).ToLower().Equals(userName.ToLower())).ToArray();
        }

        public static Process[] GetProcesses(string userName) {
            return Process.GetProcesses()
                .Where(p => GetUserName(p).ToLower().Equals(userName.ToLower())).ToArray();
        }

        public static Process[] GetProcessesByMainWindowTitle(string mainWindoTitle) {
            // The title match is exact and case-sensitive. Processes without a main window have an
            // empty title, so an empty argument matches them.
            return Process.GetProcesses()
                .Where(p => p.MainWindowTitle.Equals(mainWindoTitle)).ToArray();
        }

        public static void OpenFileExplorerSelect(string file) {
            try {
                // Explorer's /select switch opens the containing folder with the file highlighted.
                // The path is quoted so spaces survive, and failures to start are ignored.
                Process.Start("explorer.exe", "/select,\"" + file + "\"");

            } catch { }
        }
    }
}
