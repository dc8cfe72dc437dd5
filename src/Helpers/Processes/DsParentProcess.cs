using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace torneTec.SetupGen.Helpers.Processes
{
    /// <summary>
    /// The process that started this one.
    /// </summary>
    public static class DsParentProcess
    {
        /// <summary>The parent process, null when it is gone or cannot be read.</summary>
        public static Process CurrentParentProcess
        {
            get
            {
                try
                {
                    return Process.GetProcessById(ParentId(Process.GetCurrentProcess()));
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        private static int ParentId(Process process)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                // /proc/<pid>/stat: "pid (name) state ppid ..."; the name may hold blanks.
                string stat = File.ReadAllText($"/proc/{process.Id}/stat");
                return int.Parse(stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1]);
            }

            var info = new ProcessBasicInformation();
            int status = NtQueryInformationProcess(process.Handle, 0, ref info, Marshal.SizeOf(info), out _);
            if (status != 0)
            {
                throw new InvalidOperationException($"NtQueryInformationProcess failed: {status}");
            }

            return info.InheritedFromUniqueProcessId.ToInt32();
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct ProcessBasicInformation
        {
            public IntPtr ExitStatus;
            public IntPtr PebBaseAddress;
            public IntPtr AffinityMask;
            public IntPtr BasePriority;
            public IntPtr UniqueProcessId;
            public IntPtr InheritedFromUniqueProcessId;
        }

        [DllImport("ntdll.dll")]
        private static extern int NtQueryInformationProcess(IntPtr processHandle, int processInformationClass,
            ref ProcessBasicInformation processInformation, int processInformationLength, out int returnLength);
    }
}
