/*
 * Declares Mach interop for memory queries: structs that mirror the kernel's task_basic_info and
 * vm_statistics records, flavor constants, and P/Invoke entry points into libSystem.
 */
using System;
using System.Runtime.InteropServices;

namespace Xamarin.InsightsCore
{
    class MemoryHelper
    {
        static int machTaskSelf;

        const int KERN_SUCCESS = 0;

        const int TASK_BASIC_INFO = 4;

        const int HOST_VM_INFO = 2;

        /// <summary>
        /// Field order and sizes must match the native record, because the struct is filled in
        /// place through a ref argument.
        /// </summary>
        struct task_basic_info {
            public int suspend_count;
            public int virtual_size;
            public int resident_size;
            public long user_time;
            public long system_time;
            public int policy;
        }

        struct vm_statistics {
            public int free_count;
            public int active_count;
            public int inactive_count;
            public int wire_count;
            public int zero_fill_count;
            public int reactivations;
            public int pageins;
            public int pageouts;
            public int faults;
            public int cow_faults;
            public int lookups;
            public int hits;
        }

        [DllImport("/usr/lib/libSystem.dylib")]
        static extern int mach_task_self();

        /// <summary>
        /// The resident size of this process, or -1 (unknown) where the system library is absent.
        /// </summary>
        internal static long GetTotalMemoryUsed()
        {
            try {
                if (machTaskSelf == 0)
                    machTaskSelf = mach_task_self();
                var info = new task_basic_info();
                int count = Marshal.SizeOf(info) / sizeof(int);
                return task_info(machTaskSelf, TASK_BASIC_INFO, ref info, ref count) == KERN_SUCCESS ? info.resident_size : -1;
            } catch (DllNotFoundException) {
                return -1;
            }
        }

        [DllImport("/usr/lib/libSystem.dylib")]
        static extern int task_info(int target_task, int flavor, ref task_basic_info task_info_out, ref int task_info_outCnt);

        [DllImport("/usr/lib/libSystem.dylib")]
        static extern int mach_host_self();

        [DllImport("/usr/lib/libSystem.dylib")]
        static extern int host_page_size(int host_priv, out int page_size);

        [DllImport("/usr/lib/libSystem.dylib")]
        static extern int host_statistics(int host_priv, int flavor, ref vm_statistics host_info, ref int host_info_count);

    }
}
