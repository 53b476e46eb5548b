/*
 * Reports load and memory for an NVIDIA GPU, finds installed CUDA and cuDNN toolkits, and moves
 * their bin folders to the front of the user's Path. One lazily created instance holds the native
 * monitoring state. InitNvml must succeed before GetUsage returns data. GetCudaUsage opens its
 * Windows performance-counter query on first use and gives values only once the baseline sample is
 * at least 500 ms old. The static Check combines CUDA_PATH, the default toolkit folder and nvcc
 * output with header parsing and DLL checks into a CheckResult, while ConfigureEnvironmentPaths
 * gates on VerifyFiles before rewriting Path through PutFirstWithoutDuplicates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace WelsaTro
{
    /// <summary>
    /// Mixes instance state for GPU monitoring with static helpers for toolkit detection and
    /// environment setup; the private constructor forces callers through GetInstance.
    /// </summary>
    internal class TGMTcuda
    {
        /// <summary>
        /// Subkey of HKEY_CURRENT_USER that holds per-user environment variables; the same string
        /// goes out as lParam in the WM_SETTINGCHANGE broadcast so listeners know which setting
        /// changed.
        /// </summary>
        private const string UserEnvironmentRegistryKey = "Environment";
        private const int WM_SETTINGCHANGE = 0x001A;
        private const uint SMTO_ABORTIFHUNG = 0x0002;
        /// <summary>
        /// Broadcast handle, so SendMessageTimeout delivers the setting change to every top-level
        /// window rather than one.
        /// </summary>
        private static readonly IntPtr HWND_BROADCAST = new IntPtr(0xFFFF);

        /// <summary>
        /// Backing field for the single instance, filled on the first GetInstance call.
        /// </summary>
        private static TGMTcuda m_instance;
        /// <summary>
        /// True only between a successful InitNvml and the next ShutdownNvml; GetUsage and
        /// ShutdownNvml test it before any NVML call.
        /// </summary>
        private bool _nvmlReady;

        // NVML structs
        public struct nvmlMemory_t
        {
            /// <summary>
            /// Byte counts filled directly by NVML, so field order must match the native struct;
            /// GetUsage divides them by 1024*1024 to get MB.
            /// </summary>
            public ulong total;
            public ulong free;
            public ulong used;
        }

        public struct nvmlUtilization_t
        {
            /// <summary>
            /// Busy percentage over NVML's sample period; GetUsage returns it unchanged as the
            /// first tuple item.
            /// </summary>
            public uint gpu;
            public uint memory;
        }

        // NVML function wrappers, resolved from nvml.dll at runtime
        [DllImport("nvml.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int nvmlInit_v2();

        /// <summary>
        /// NVML functions return 0 on success; every caller here treats any other code as failure.
        /// </summary>
        [DllImport("nvml.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int nvmlDeviceGetHandleByIndex_v2(uint index, out IntPtr device);

        /// <summary>
        /// Returns a pointer to a native ANSI string, which NvmlError converts; a zero pointer is
        /// handled there.
        /// </summary>
        [DllImport("nvml.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr nvmlErrorString(int result);

        [DllImport("nvml.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int nvmlDeviceGetMemoryInfo(IntPtr device, out nvmlMemory_t memory);

        [DllImport("nvml.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int nvmlDeviceGetUtilizationRates(IntPtr device, out nvmlUtilization_t utilization);

        [DllImport("nvml.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int nvmlShutdown();

        /// <summary>
        /// Used only for the environment-change broadcast after the Path edit; lParam is marshalled
        /// as a Unicode string.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr SendMessageTimeout(
            IntPtr hWnd,
            uint msg,
            IntPtr wParam,
            string lParam,
            uint flags,
            uint timeout,
            out IntPtr result);

        /// <summary>
        /// Turns an NVML return code into readable text, falling back to "NVML error " plus the
        /// number when NVML hands back no string pointer.
        /// </summary>
        private string NvmlError(int code)
        {
            IntPtr p = nvmlErrorString(code);
            if (p == IntPtr.Zero) return "NVML error " + code;
            return Marshal.PtrToStringAnsi(p);
        }
        /// <summary>
        /// Handle of GPU index 0, written by InitNvml and reset by ShutdownNvml.
        /// </summary>
        private IntPtr _gpuDevice = IntPtr.Zero;

        /// <summary>
        /// Guards the PDH query, counter handle and baseline time, so InitCudaUsage, GetCudaUsage
        /// and ShutdownCudaUsage never interleave on them.
        /// </summary>
        private readonly object _cudaCounterLock = new object();

        private const uint PdhSuccess = 0x00000000;
        /// <summary>
        /// Status the sizing call to PdhGetFormattedCounterArray gives when the buffer is too
        /// small; GetCudaUsage expects it when it passes a zero-size buffer.
        /// </summary>
        private const uint PdhMoreData = 0x800007D2;
        /// <summary>
        /// Asks PDH for values formatted as doubles, matching PdhCounterValueDouble.
        /// </summary>
        private const uint PdhFmtDouble = 0x00000200;
        /// <summary>
        /// Wildcard instance path covering every GPU engine of every process; it is added through
        /// the English-name API so the path holds on localised Windows.
        /// </summary>
        private const string GpuEngineCounterPath = @"\GPU Engine(*)\Utilization Percentage";

        /// <summary>
        /// Sequential layout mirrors the native formatted value: a status word, then the double,
        /// which default packing aligns to an 8-byte boundary.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PdhCounterValueDouble
        {
            public uint Status;
            public double Value;
        }

        /// <summary>
        /// One element of the array written by PdhGetFormattedCounterArray; GetCudaUsage uses
        /// Marshal.SizeOf of this struct as the stride when walking the buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PdhCounterValueItemDouble
        {
            /// <summary>
            /// Points to the instance name string that PDH stores in the same buffer after the
            /// array, so it is valid only while that buffer lives.
            /// </summary>
            public IntPtr Name;
            public PdhCounterValueDouble CounterValue;
        }

        /// <summary>
        /// PDH functions report failure through their uint status instead of throwing; callers
        /// compare against PdhSuccess.
        /// </summary>
        [DllImport("pdh.dll", EntryPoint = "PdhOpenQueryW", CharSet = CharSet.Unicode)]
        private static extern uint PdhOpenQuery(string dataSource, IntPtr userData, out IntPtr query);

        [DllImport("pdh.dll", EntryPoint = "PdhAddEnglishCounterW", CharSet = CharSet.Unicode)]
        private static extern uint PdhAddEnglishCounter(IntPtr query, string path, IntPtr userData, out IntPtr counter);

        [DllImport("pdh.dll")]
        private static extern uint PdhCollectQueryData(IntPtr query);

        [DllImport("pdh.dll", EntryPoint = "PdhGetFormattedCounterArrayW", CharSet = CharSet.Unicode)]
        private static extern uint PdhGetFormattedCounterArray(
            IntPtr counter,
            uint format,
            ref uint bufferSize,
            ref uint itemCount,
            IntPtr buffer);

        [DllImport("pdh.dll")]
        private static extern uint PdhCloseQuery(IntPtr query);

        /// <summary>
        /// Query and counter handles stay zero until InitCudaUsage succeeds, and they are set and
        /// cleared together.
        /// </summary>
        private IntPtr _cudaQuery = IntPtr.Zero;
        private IntPtr _cudaCounter = IntPtr.Zero;
        /// <summary>
        /// Time of the baseline sample taken in InitCudaUsage; GetCudaUsage does not move it, so
        /// the 500 ms wait applies only to the first read after opening.
        /// </summary>
        private DateTime _cudaBaselineTimeUtc = DateTime.MinValue;

        /// <summary>
        /// Private so the only instance comes from GetInstance.
        /// </summary>
        private TGMTcuda()
        {
        }

        /// <summary>
        /// Releases the PDH query and NVML when the object is finalised; both shutdown methods cope
        /// with having nothing open.
        /// </summary>
        ~TGMTcuda()
        {
            ShutdownCudaUsage();
            ShutdownNvml();
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object on later calls.
        /// </summary>
        public static TGMTcuda GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new TGMTcuda();
            }
            return m_instance;
        }

        /// <summary>
        /// Initialises NVML and takes a handle for GPU index 0. If the handle call fails, NVML is
        /// shut down again so a failed init leaves nothing open. Exceptions, such as
        /// DllNotFoundException when nvml.dll cannot be loaded, are swallowed and reported as
        /// false.
        /// </summary>
        public bool InitNvml()
        {
            try
            {
                int result = nvmlInit_v2();
                if (result != 0)
                {
                    return false;
                }
                // Only GPU index 0 is ever used; other cards in the system are not queried.
                result = nvmlDeviceGetHandleByIndex_v2(0, out _gpuDevice);
                if (result != 0)
                {
                    nvmlShutdown(); // cleanup
                    return false;
                }
                // Set only after both calls succeed, which is what lets GetUsage and ShutdownNvml
                // proceed.
                _nvmlReady = true;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs nvmlShutdown only after a successful InitNvml, pairing it with that init. Errors
        /// are ignored and the flag and handle are reset either way.
        /// </summary>
        private void ShutdownNvml()
        {
            if (!_nvmlReady)
                return;
            try
            {
                nvmlShutdown();
            }
            catch
            {
            }
            _nvmlReady = false;
            _gpuDevice = IntPtr.Zero;
        }

        /// <summary>
        /// Get GPU (core) usage percent, used memory (MB) and total memory (MB)
        /// of the first GPU via NVIDIA NVML; null before InitNvml succeeded or when a call fails.
        /// </summary>
        public Tuple<int, int, int> GetUsage()
        {
            // Fetches a fresh handle for GPU index 0 on each call; any nonzero NVML result in this
            // or the next two calls yields null.
            if (!_nvmlReady || nvmlDeviceGetHandleByIndex_v2(0, out IntPtr dev) != 0)
                return null;
            nvmlUtilization_t util;
            if (nvmlDeviceGetUtilizationRates(dev, out util) != 0)
                return null;
            nvmlMemory_t memory;
            if (nvmlDeviceGetMemoryInfo(dev, out memory) != 0)
                return null;
            // The division is on ulong before conversion to double, so MB values are truncated:
            // 8,589,934,592 bytes gives 8192, and 1,048,575 bytes gives 0.
            double memUsedMB = memory.used / (1024 * 1024);
            double memTotalMB = memory.total / (1024 * 1024);
            // Tuple order is (GPU percent, used MB, total MB).
            return Tuple.Create((int)util.gpu, (int)memUsedMB, (int)memTotalMB);
        }

        /// <summary>
        /// Opens a PDH query with the single wildcard GPU-engine counter and takes the baseline
        /// sample. Once the query exists, later calls return true at once. Any failed step returns
        /// false and leaves the fields untouched.
        /// </summary>
        public bool InitCudaUsage()
        {
            lock (_cudaCounterLock)
            {
                if (_cudaQuery != IntPtr.Zero)
                    return true;

                IntPtr query = IntPtr.Zero;
                IntPtr counter = IntPtr.Zero;

                // A null data source reads live counters from the local machine.
                uint status = PdhOpenQuery(null, IntPtr.Zero, out query);
                try
                {
                    if (status != PdhSuccess)
                        return false;

                    status = PdhAddEnglishCounter(query, GpuEngineCounterPath, IntPtr.Zero, out counter);
                    if (status != PdhSuccess)
                        return false;

                    // PDH rate counters need a baseline sample before formatted values are valid.
                    status = PdhCollectQueryData(query);
                    if (status != PdhSuccess)
                        return false;

                    _cudaQuery = query;
                    _cudaCounter = counter;
                    _cudaBaselineTimeUtc = DateTime.UtcNow;
                    // Ownership has moved to the fields; zeroing the local stops the finally block
                    // from closing the stored query, so it closes the query only on failure paths.
                    query = IntPtr.Zero;
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
                finally
                {
                    // Closing a query also frees every counter added to it, so the counter needs
                    // no separate cleanup.
                    if (query != IntPtr.Zero)
                        PdhCloseQuery(query);
                }
            }
        }

        /// <summary>
        /// Returns a 0-100 GPU usage percent from the CUDA engines, or from the
        /// Compute engines when no CUDA engine is reported. Values are summed and
        /// clamped per adapter; if several adapters report, the highest percent is
        /// returned. Returns null when no valid sample exists.
        /// </summary>
        public int? GetCudaUsage(string adapterLuid = null)
        {
            // Opens the query on demand, so the very first call opens it and then returns null
            // because the baseline is still too fresh.
            if (!InitCudaUsage())
                return null;

            lock (_cudaCounterLock)
            {
                // PDH formatted rate counters require a baseline sample and a
                // meaningful elapsed interval before values are valid.
                if ((DateTime.UtcNow - _cudaBaselineTimeUtc).TotalMilliseconds < 500)
                    return null;

                // Takes a new sample; PDH computes the rate from this sample and the previous one.
                uint status = PdhCollectQueryData(_cudaQuery);
                if (status != PdhSuccess)
                    return null;

                // The first call passes no buffer and zero sizes so PDH writes back the required
                // byte size and item count and answers PdhMoreData.
                uint bufferSize = 0;
                uint itemCount = 0;
                status = PdhGetFormattedCounterArray(
                    _cudaCounter,
                    PdhFmtDouble,
                    ref bufferSize,
                    ref itemCount,
                    IntPtr.Zero);

                // Any other status, or zero items when no GPU engine instances exist, yields null.
                if (status != PdhMoreData || bufferSize == 0 || itemCount == 0)
                {
                    return null;
                }

                // checked turns a size above int.MaxValue into an OverflowException, which is
                // raised before the try below and so reaches the caller.
                IntPtr buffer = Marshal.AllocHGlobal(checked((int)bufferSize));
                try
                {
                    // The second call fills the buffer; bufferSize and itemCount are passed by ref
                    // again, and the loop uses the itemCount value PDH leaves there.
                    status = PdhGetFormattedCounterArray(
                        _cudaCounter,
                        PdhFmtDouble,
                        ref bufferSize,
                        ref itemCount,
                        buffer);

                    if (status != PdhSuccess)
                    {
                        return null;
                    }

                    // Per-adapter totals keyed by the luid part of the instance name, compared
                    // case-insensitively. CUDA and Compute engines are kept apart so Compute
                    // counts only when no CUDA engine reported.
                    Dictionary<string, double> cudaByAdapter = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);
                    Dictionary<string, double> computeByAdapter = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);

                    // Stride between elements: element i starts at buffer + i * itemSize.
                    int itemSize = Marshal.SizeOf(typeof(PdhCounterValueItemDouble));

                    for (int index = 0; index < checked((int)itemCount); index++)
                    {
                        IntPtr itemPtr = IntPtr.Add(buffer, checked(index * itemSize));
                        PdhCounterValueItemDouble item = (PdhCounterValueItemDouble)Marshal.PtrToStructure(
                            itemPtr,
                            typeof(PdhCounterValueItemDouble));

                        if (item.Name == IntPtr.Zero)
                            continue;

                        // Only items whose status is PdhSuccess or 1 are counted; any other status
                        // skips the item.
                        if (item.CounterValue.Status != PdhSuccess &&
                            item.CounterValue.Status != 1)
                        {
                            continue;
                        }

                        // The name lives inside the same unmanaged buffer, so it must be read
                        // here, before the finally block frees it.
                        string counterName = Marshal.PtrToStringUni(item.Name);
                        if (string.IsNullOrEmpty(counterName))
                            continue;

                        // Expected format:
                        // pid_12345_luid_0x00000000_0x000009D1_phys_0_eng_0_engtype_3D
                        // pid_12345_luid_0x00000000_0x000009D1_phys_0_eng_0_engtype_CUDA
                        int engTypeIndex = counterName.IndexOf("_engtype_", StringComparison.OrdinalIgnoreCase);
                        // An instance name must contain _engtype_ and an earlier _luid_; names
                        // failing either test are skipped.
                        if (engTypeIndex < 0)
                            continue;

                        int luidIndex = counterName.IndexOf("_luid_", StringComparison.OrdinalIgnoreCase);
                        if (luidIndex < 0 || luidIndex >= engTypeIndex)
                            continue;

                        // The search starts at the luid position, so a _phys_ earlier in the name
                        // cannot be matched.
                        int physIndex = counterName.IndexOf("_phys_", luidIndex, StringComparison.OrdinalIgnoreCase);
                        // With adapterLuid set, the text between _luid_ and _phys_ must equal it.
                        // For pid_12345_luid_0x00000000_0x000009D1_phys_0_eng_0_engtype_CUDA that
                        // text is 0x00000000_0x000009D1. In this mode names lacking _phys_ before
                        // _engtype_ are dropped.
                        if (!string.IsNullOrEmpty(adapterLuid))
                        {
                            if (physIndex < 0 || physIndex >= engTypeIndex ||
                                !string.Equals(counterName.Substring(luidIndex + "_luid_".Length, physIndex - luidIndex - "_luid_".Length), adapterLuid, StringComparison.OrdinalIgnoreCase))
                            {
                                continue;
                            }
                        }

                        // Everything after _engtype_ is the engine type; StartsWith accepts any
                        // type beginning with CUDA or Compute, so types with a suffix still count.
                        string engineType = counterName.Substring(engTypeIndex + "_engtype_".Length);

                        bool isCuda = engineType.StartsWith("CUDA", StringComparison.OrdinalIgnoreCase);
                        bool isCompute = engineType.StartsWith("Compute", StringComparison.OrdinalIgnoreCase);
                        if (!isCuda && !isCompute)
                            continue;

                        double value = item.CounterValue.Value;

                        // NaN or infinite values are dropped so they cannot carry into an
                        // adapter's sum.
                        if (double.IsNaN(value) || double.IsInfinity(value))
                            continue;

                        // The key keeps the leading _luid_ and runs up to _phys_, or up to
                        // _engtype_ when _phys_ is absent; the sample name above gives
                        // _luid_0x00000000_0x000009D1. Engines from every process on one adapter
                        // share that key.
                        string luid = counterName.Substring(luidIndex, (physIndex > luidIndex && physIndex < engTypeIndex ? physIndex : engTypeIndex) - luidIndex);

                        var target = isCuda ? cudaByAdapter : computeByAdapter;
                        target.TryGetValue(luid, out double currentValue);
                        // Values add up per adapter and are clamped to 0..100 after each addition:
                        // 70 then 50 gives 100, and a further 20 still gives 100.
                        target[luid] = Math.Max(0.0, Math.Min(100.0, currentValue + value));
                    }

                    // CUDA totals win whenever any CUDA engine was seen, even if Compute engines
                    // show more load. With two adapters at 35.4 and 80.6 the result is
                    // Math.Round(80.6) = 81; Math.Round's default rounds 80.5 to 80.
                    var source = cudaByAdapter.Count > 0 ? cudaByAdapter : computeByAdapter;
                    if (source.Count == 0)
                        return null;

                    int usagePercent = (int)Math.Round(source.Values.Max());
                    return usagePercent;
                }
                catch (Exception)
                {
                    // Any exception while reading items yields null; the finally block still frees
                    // the buffer.
                    return null;
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
        }

        /// <summary>
        /// Closes the query, which also releases its counter, and resets the handles and baseline,
        /// so the next GetCudaUsage reopens the query and waits 500 ms again.
        /// </summary>
        public void ShutdownCudaUsage()
        {
            lock (_cudaCounterLock)
            {
                if (_cudaQuery != IntPtr.Zero)
                    PdhCloseQuery(_cudaQuery);

                _cudaQuery = IntPtr.Zero;
                _cudaCounter = IntPtr.Zero;
                _cudaBaselineTimeUtc = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Result of the CUDA/cuDNN detection:
        ///   - CUDA root comes from CUDA_PATH, the default toolkit folder or nvcc,
        ///     and the core DLLs are verified on disk.
        ///   - cuDNN is looked up under the NVIDIA CUDNN folder, in the per-CUDA-version
        ///     layout (include\12.8, bin\12.8) as well as the plain include/bin layout,
        ///     then in the CUDA toolkit folder itself.
        ///   - Version is read by running nvcc / parsing cudnn_version.h.
        /// </summary>
        public sealed class CheckResult
        {
            /// <summary>
            /// True only when a CUDA version was found and CheckCudaFiles passed.
            /// </summary>
            public bool CudaInstalled;
            public Version CudaVersion;
            /// <summary>
            /// Uses Version ordering, so 12.10 counts as at least 12.8 while 12.7 does not.
            /// </summary>
            public bool CudaAtLeast12_8;

            /// <summary>
            /// Set from CheckCudnnFiles once a cuDNN version was located, so a located version with
            /// missing DLLs leaves this false while CuDnnVersion stays filled.
            /// </summary>
            public bool CuDnnInstalled;
            public Version CuDnnVersion;
            /// <summary>
            /// A header-derived version has three parts, e.g. 9.8.0, which compares as at least
            /// 9.8; a folder-derived version has two parts.
            /// </summary>
            public bool CuDnnAtLeast9_8;

            /// <summary>
            /// Can hold the CUDA_PATH value even when no version could be read from its folder name
            /// and no default folder was found.
            /// </summary>
            public string CudaRoot;
            public string CuDnnRoot;

            /// <summary>Human-readable summary for logs.</summary>
            public string Details;
        }

        /// <summary>
        /// Builds a CheckResult in stages. It finds the CUDA version from CUDA_PATH, then the
        /// highest default toolkit folder, then nvcc. It then checks the fixed v12.8 DLL set,
        /// locates cuDNN relative to the chosen CUDA root, and finally composes the Details line.
        /// </summary>
        public static TGMTcuda.CheckResult Check()
        {
            TGMTcuda.CheckResult result = new TGMTcuda.CheckResult();
            Version cudaVer = null;
            string cudaRoot = null;
            string cuDnnRoot = null;
            bool ok;

            // 1) CUDA root + version: installer sets CUDA_PATH system-wide.
            cudaRoot = Environment.GetEnvironmentVariable("CUDA_PATH");
            // The version comes only from the folder name, so a CUDA_PATH ending in v12.8 gives
            // 12.8, while one pointing at any other folder yields null and falls through.
            if (!string.IsNullOrWhiteSpace(cudaRoot) && Directory.Exists(cudaRoot))
                cudaVer = ParseCudaVersionFromPath(cudaRoot);

            // Fallback: scan for any installed versions on disk in the default location.
            if (cudaVer == null)
            {
                var baseDir = @"C:\Program Files\NVIDIA GPU Computing Toolkit\CUDA";
                if (Directory.Exists(baseDir))
                {
                    // Chooses the highest vN.M folder by Version order, so v12.10 beats v12.8;
                    // folders whose names do not parse are ignored.
                    var best = Directory.GetDirectories(baseDir, "v*")
                        .Select(d => new { Path = d, Version = ParseCudaVersionFromPath(d) })
                        .Where(x => x.Version != null)
                        .OrderByDescending(x => x.Version)
                        .FirstOrDefault();
                    if (best != null)
                    {
                        cudaRoot = best.Path;
                        cudaVer = best.Version;
                    }
                }
            }

            // Fallback: ask nvcc itself, it's authoritative on release version.
            if (cudaVer == null && TryGetCudaVersionFromNvcc(out Version nvccVer))
                cudaVer = nvccVer;

            // The file check looks at the fixed v12.8 bin folder whatever version was found, so
            // CudaInstalled needs both a detected version and those files.
            ok = CheckCudaFiles();
            result.CudaRoot = cudaRoot;
            result.CudaVersion = cudaVer;
            result.CudaInstalled = cudaVer != null && ok;
            result.CudaAtLeast12_8 = cudaVer != null && cudaVer >= new Version(12, 8);

            // cudaRoot is passed so that both the per-CUDA-version cuDNN subfolder and the toolkit
            // fallback follow whichever CUDA folder was chosen.
            if (TryGetCuDnnVersion(out cuDnnRoot, out Version cuDnnVer, cudaRoot))
            {
                // The DLLs are checked in the fixed bin\12.8 folder under CUDNN\v9.8, whatever
                // root was located.
                ok = CheckCudnnFiles();
                result.CuDnnInstalled = ok;
                result.CuDnnRoot = cuDnnRoot;
                result.CuDnnVersion = cuDnnVer;
                result.CuDnnAtLeast9_8 = cuDnnVer >= new Version(9, 8);
            }
            else
            {
                result.CuDnnInstalled = false;
                result.CuDnnRoot = null;
                result.CuDnnAtLeast9_8 = false;
            }

            // A version is printed only when the install flag is set, so a found but incomplete
            // install still shows "not found".
            result.Details =
                "CUDA: " + (result.CudaInstalled ? result.CudaVersion.ToString() : "not found") +
                ", cuDNN: " + (result.CuDnnInstalled ? result.CuDnnVersion.ToString() : "not found") +
                ", CUDA root: " + (result.CudaRoot ?? "n/a") +
                ", cuDNN root: " + (result.CuDnnRoot ?? "n/a");

            return result;
        }

        /// <summary>
        /// Pulls "12.8" out of a path like ...\CUDA\v12.8.</summary>
        private static Version ParseCudaVersionFromPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return null;
            // Only the last folder segment is matched, and it must be exactly v<major>.<minor>:
            // v12.8 parses, while v12.8.1 and 12.8 do not.
            var m = Regex.Match(new DirectoryInfo(path).Name, @"^v(\d+)\.(\d+)$", RegexOptions.IgnoreCase);
            if (!m.Success) return null;
            // TryParse turns digit runs too long for int into null rather than an exception.
            return int.TryParse(m.Groups[1].Value, out int mj) && int.TryParse(m.Groups[2].Value, out int mn)
                 ? new Version(mj, mn) : null;
        }

        /// <summary>
        /// Runs nvcc -V through cmd.exe so nvcc is found on the Path; any failure, including a
        /// missing nvcc or output without a release line, returns false.
        /// </summary>
        private static bool TryGetCudaVersionFromNvcc(out Version version)
        {
            version = null;
            try
            {
                var psi = new ProcessStartInfo
                {
                    FileName = "cmd.exe",
                    Arguments = "/c nvcc -V",
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                using (var proc = Process.Start(psi))
                {
                    // ReadToEnd blocks until nvcc closes its output, so the 3000 ms wait only
                    // begins after the output has ended.
                    string stdOut = proc.StandardOutput.ReadToEnd();
                    string stdErr = proc.StandardError.ReadToEnd();
                    proc.WaitForExit(3000);

                    string combined = stdOut + Environment.NewLine + stdErr;
                    // nvcc prints a line like: "Cuda compilation tools, release 13.2, V13.2.167"
                    var m = Regex.Match(combined, @"release\s+(\d+)\.(\d+)", RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        // An int.Parse failure on an over-long number is absorbed by the catch
                        // below and reported as false.
                        version = new Version(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value));
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// The cuDNN installer's default InstallPath is ...\NVIDIA\CUDNN\v9.8,
        /// with headers under v9.8\include\12.8 and DLLs under v9.8\bin\12.8.
        /// A flatter copy may sit directly under that same parent
        /// (v9.8\include\cudnn_version.h, v9.8\bin\*.dll). The CUDA toolkit
        /// folder itself is checked last.
        /// </summary>
        private static bool TryGetCuDnnVersion(out string cuDnnRoot, out Version version, string cudaRoot)
        {
            cuDnnRoot = null;
            version = null;

            // The per-CUDA-version subfolder is named after the toolkit version, e.g. "12.8".
            Version cudaVer = ParseCudaVersionFromPath(cudaRoot);
            // For a cudaRoot ending in v12.8 this gives "12.8"; a null root or a non-vN.M folder
            // gives null, and the per-version layout is skipped.
            string cudaSubdir = cudaVer != null ? cudaVer.Major + "." + cudaVer.Minor : null;

            string cuDnnBase = @"C:\Program Files\NVIDIA\CUDNN";
            if (Directory.Exists(cuDnnBase))
            {
                // Only the highest vN.M folder under NVIDIA\CUDNN is examined; lower installs are
                // never tried even when the top one holds nothing usable.
                var best = Directory.GetDirectories(cuDnnBase, "v*")
                    .Select(d => new { Path = d, Version = ParseCuDnnVersionFromPath(d) })
                    .Where(x => x.Version != null)
                    .OrderByDescending(x => x.Version)
                    .FirstOrDefault();

                if (best != null)
                {
                    // 1) Per-CUDA-version layout.
                    if (!string.IsNullOrWhiteSpace(cudaSubdir))
                    {
                        // Candidates are tried in order; cudnn.h counts only if it carries all
                        // three CUDNN_ version defines.
                        string[] candidates = new[]
                        {
                            Path.Combine(best.Path, "include", cudaSubdir, "cudnn_version.h"),
                            Path.Combine(best.Path, "include", cudaSubdir, "cudnn.h"),
                            Path.Combine(best.Path, "bin", cudaSubdir, "cudnn_version.h"),
                            Path.Combine(best.Path, "bin", cudaSubdir, "cudnn.h"),
                        };

                        foreach (var file in candidates)
                        {
                            if (!TryReadCuDnnHeader(file, out Version ver)) continue;

                            cuDnnRoot = best.Path;
                            version = ver;
                            return true;
                        }

                        // Install with no readable version header: take the folder's version.
                        if (Directory.Exists(Path.Combine(best.Path, "include", cudaSubdir)) ||
                            Directory.Exists(Path.Combine(best.Path, "bin", cudaSubdir)) ||
                            Directory.Exists(Path.Combine(best.Path, "lib", cudaSubdir)) ||
                            Directory.Exists(Path.Combine(best.Path, "lib", cudaSubdir, "x64")))
                        {
                            // Without a readable header, any per-version subfolder is enough and
                            // the version comes from the folder name, e.g. v9.8 gives 9.8.
                            cuDnnRoot = best.Path;
                            version = best.Version;
                            return true;
                        }
                    }

                    // 2) Flat include/bin layout.
                    string[] flatCandidates = new[]
                    {
                        Path.Combine(best.Path, "include", "cudnn_version.h"),
                        Path.Combine(best.Path, "include", "cudnn.h"),
                    };
                    foreach (var file in flatCandidates)
                    {
                        if (!TryReadCuDnnHeader(file, out Version ver)) continue;

                        cuDnnRoot = best.Path;
                        version = ver;
                        return true;
                    }

                    // The flat fallback accepts a folder that has both bin and include, again
                    // taking the folder-name version.
                    if (Directory.Exists(Path.Combine(best.Path, "bin")) &&
                        Directory.Exists(Path.Combine(best.Path, "include")))
                    {
                        cuDnnRoot = best.Path;
                        version = best.Version;
                        return true;
                    }
                }
            }

            // 3) cuDNN copied into the CUDA toolkit folder itself, as a last fallback.
            if (!string.IsNullOrWhiteSpace(cudaRoot) && Directory.Exists(cudaRoot))
            {
                // Reached only when no NVIDIA\CUDNN folder matched; here a readable header is
                // required.
                string[] toolkitCandidates = new[]
                {
                    Path.Combine(cudaRoot, "include", "cudnn_version.h"),
                    Path.Combine(cudaRoot, "include", "cudnn.h"),
                };
                foreach (var file in toolkitCandidates)
                {
                    if (!TryReadCuDnnHeader(file, out Version ver)) continue;
                    cuDnnRoot = cudaRoot;
                    version = ver;
                    return true;
                }
            }

            return false;
        }

        /// <summary>Pulls "9.8" out of a folder like ...\v9.8.</summary>
        private static Version ParseCuDnnVersionFromPath(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return null;
            var m = Regex.Match(new DirectoryInfo(path).Name, @"^v(\d+)\.(\d+)$", RegexOptions.IgnoreCase);
            if (!m.Success) return null;
            return int.TryParse(m.Groups[1].Value, out int mj) && int.TryParse(m.Groups[2].Value, out int mn)
                 ? new Version(mj, mn) : null;
        }

        /// <summary>
        /// Needs all three defines, so a header lacking CUDNN_PATCHLEVEL fails and the caller moves
        /// to its next candidate. Read errors from File.ReadAllText are not caught here.
        /// </summary>
        private static bool TryReadCuDnnHeader(string file, out Version version)
        {
            version = null;
            if (!File.Exists(file)) return false;
            string text = File.ReadAllText(file);

            if (TryParseDefine(text, "CUDNN_MAJOR", out int maj) &&
                TryParseDefine(text, "CUDNN_MINOR", out int min) &&
                TryParseDefine(text, "CUDNN_PATCHLEVEL", out int pat))
            {
                version = new Version(maj, min, pat);
                return true;
            }
            return false;
        }

        private static bool TryParseDefine(string text, string name, out int value)
        {
            value = 0;
            // Matches #define, the literal name and a run of digits separated by whitespace; a
            // define whose value is an expression rather than plain digits is not found.
            var m = Regex.Match(text, @"#define\s+" + Regex.Escape(name) + @"\s+(\d+)", RegexOptions.Multiline);
            return m.Success && int.TryParse(m.Groups[1].Value, out value);
        }

        /// <summary>
        /// Puts the CUDA (v12.8) and cuDNN (v9.8) <c>bin</c> directories first in the
        /// current user's persisted Path and in this process's Path, sets CUDA_PATH for
        /// this process and broadcasts the environment change. Does nothing when the CUDA runtime
        /// files are missing.
        /// </summary>
        public static void ConfigureEnvironmentPaths()
        {
            // VerifyFiles checks only the two CUDA runtime DLLs, so the method carries on even
            // when cuDNN is absent.
            if (!VerifyFiles())
                return;

            // When cuDNN is missing, FindCuDnnBin returns an empty string, which
            // PutFirstWithoutDuplicates drops because its comparable form is empty.
            var preferred = new[] { CudaBin, FindCuDnnBin() };

            // Opens the per-user Environment key writable, creating it if absent; a null result is
            // turned into an exception.
            using (var key = Registry.CurrentUser.CreateSubKey(UserEnvironmentRegistryKey, true))
            {
                if (key == null)
                    throw new UnauthorizedAccessException("Cannot open current user's Environment registry key.");

                // Read without expansion so entries like %USERPROFILE%\bin are written back
                // unexpanded.
                var oldValueObject = key.GetValue("Path", null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                string oldPath = oldValueObject as string ?? "";
                string newPath = PutFirstWithoutDuplicates(oldPath, preferred);

                // Writes only when the content or order actually changes, so repeated runs leave
                // the registry untouched.
                if (!string.Equals(oldPath, newPath, StringComparison.Ordinal))
                {
                    // Keeps the existing value kind; a new value or a non-string kind is written
                    // as ExpandString so %VAR% entries still expand.
                    var valueKind = oldValueObject == null
                        ? RegistryValueKind.ExpandString
                        : key.GetValueKind("Path");

                    if (valueKind != RegistryValueKind.String &&
                        valueKind != RegistryValueKind.ExpandString)
                        valueKind = RegistryValueKind.ExpandString;

                    key.SetValue("Path", newPath, valueKind);
                }
            }

            // Update the already-running process too. Persistent change alone is
            // enough for future processes, but this makes the remedy immediate.
            string processPath = Environment.GetEnvironmentVariable("Path", EnvironmentVariableTarget.Process) ?? "";
            // The process Path is the expanded combination of machine and user values, so it is
            // reordered on its own rather than copied from the registry value.
            Environment.SetEnvironmentVariable("Path", PutFirstWithoutDuplicates(processPath, preferred), EnvironmentVariableTarget.Process);
            // CUDA_PATH is set for this process only, to the fixed v12.8 root, and is not
            // persisted.
            Environment.SetEnvironmentVariable("CUDA_PATH", CudaRoot, EnvironmentVariableTarget.Process);

            // Tells running windows to reload the environment. SMTO_ABORTIFHUNG and the 5000 ms
            // timeout keep a hung window from blocking the call indefinitely, and the result is
            // ignored.
            SendMessageTimeout(
                HWND_BROADCAST,
                WM_SETTINGCHANGE,
                IntPtr.Zero,
                UserEnvironmentRegistryKey,
                SMTO_ABORTIFHUNG,
                5000,
                out IntPtr _);
        }

        /// <summary>
        /// Returns false as soon as either core runtime DLL is missing from CudaBin.
        /// </summary>
        public static bool VerifyFiles()
        {
            string[] requiredCudaRuntime =
            {
                "cudart64_12.dll",
                "cublas64_12.dll"
            };

            foreach (string fileName in requiredCudaRuntime)
            {
                if (!File.Exists(Path.Combine(CudaBin, fileName)))
                {
                    return false;
                }
            }

            FindCuDnnBin();
            return true;
        }

        /// <summary>
        /// Always the v12.8 folder under the 64-bit Program Files, regardless of what Check
        /// detected.
        /// </summary>
        public static string CudaRoot
        {
            get
            {
                return Path.Combine(
                    ProgramFiles64Path,
                    "NVIDIA GPU Computing Toolkit",
                    "CUDA",
                    "v12.8");
            }
        }

        public static string CudaBin
        {
            get { return Path.Combine(CudaRoot, "bin"); }
        }

        public static string CuDnnRoot
        {
            get { return Path.Combine(ProgramFiles64Path, "NVIDIA", "CUDNN", "v9.8"); }
        }

        /// <summary>
        /// Prefers NVIDIA's CUDA-version-specific bin folder (bin\12.8) when it exists,
        /// otherwise falls back to the flat bin layout. Returns an empty string when
        /// neither holds cudnn64_9.dll.
        /// </summary>
        public static string FindCuDnnBin()
        {
            // Order matters: the per-CUDA-version bin\12.8 folder wins over the flat bin folder
            // when both contain cudnn64_9.dll.
            string[] candidates = new[]
            {
                Path.Combine(CuDnnRoot, "bin", "12.8"),
                Path.Combine(CuDnnRoot, "bin")
            };

            foreach (string dir in candidates)
            {
                if (File.Exists(Path.Combine(dir, "cudnn64_9.dll")))
                    return dir;
            }

            // Callers building Path rely on PutFirstWithoutDuplicates to filter out this empty
            // value.
            return "";
        }

        /// <summary>
        /// ProgramW6432 gives the 64-bit Program Files even in a 32-bit process, where
        /// SpecialFolder.ProgramFiles would return the x86 folder; the special folder is used only
        /// when the variable is unset or blank.
        /// </summary>
        public static string ProgramFiles64Path
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("ProgramW6432");
                if (string.IsNullOrWhiteSpace(p))
                    p = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                return p;
            }
        }

        /// <summary>
        /// Adds preferred paths before everything else without leaving duplicates.
        /// Entries are compared case-insensitively, ignoring surrounding quotes and
        /// trailing slashes; the first occurrence is kept.
        /// </summary>
        private static string PutFirstWithoutDuplicates(
            string existingPath,
            IEnumerable<string> preferredPaths)
        {
            // result keeps each entry's original spelling, while seen holds normalised forms so
            // duplicates are caught regardless of case, quotes or trailing slashes.
            var result = new List<string>();
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Preferred paths come first in the sequence, so they claim their place before any
            // existing copy. Example: existing C:\A;c:\cuda\bin\;C:\B with preferred C:\CUDA\bin
            // gives C:\CUDA\bin;C:\A;C:\B.
            foreach (string candidate in preferredPaths.Concat((existingPath ?? "")
                         .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)))
            {
                string original = candidate.Trim();
                // Quotes and trailing slashes are removed only for comparison, so a quoted folder
                // and its plain form with a trailing backslash count as one entry, and the first
                // spelling is kept.
                string comparable = original.Trim('"').TrimEnd('\\', '/');
                // Empty entries, and entries made only of quotes or slashes, are dropped.
                if (comparable.Length == 0 || !seen.Add(comparable)) continue;

                result.Add(original);
            }

            // Joined with single semicolons, so empty segments such as ;; in the old value
            // disappear.
            return string.Join(";", result);
        }

        /// <summary>
        /// Checks the fixed v12.8 bin folder under C:\Program Files for the full set of toolkit
        /// binaries and returns false at the first missing one; unlike CudaBin it does not consult
        /// ProgramW6432.
        /// </summary>
        public static bool CheckCudaFiles()
        {
            string root = @"C:\Program Files\NVIDIA GPU Computing Toolkit\CUDA\v12.8\bin";

            string[] requiredFiles =
            {
                "nvcc.exe",
                "cublas64_12.dll",
                "cublasLt64_12.dll",
                "cudart64_12.dll",
                "cufft64_11.dll",
                "cufftw64_11.dll",
                "cuinj64_128.dll",
                "curand64_10.dll",
                "cusolver64_11.dll",
                "cusolverMg64_11.dll",
                "cusparse64_12.dll",
                "nppc64_12.dll",
                "nppial64_12.dll",
                "nppicc64_12.dll",
                "nppidei64_12.dll",
                "nppif64_12.dll",
                "nppig64_12.dll",
                "nppim64_12.dll",
                "nppist64_12.dll",
                "nppisu64_12.dll",
                "nppitc64_12.dll",
                "npps64_12.dll",
                "nvblas64_12.dll",
                "nvfatbin_120_0.dll",
                "nvJitLink_120_0.dll",
                "nvjpeg64_12.dll",
                "nvrtc-builtins64_128.dll",
                "nvrtc64_120_0.alt.dll",
                "nvrtc64_120_0.dll"
            };

            foreach (string fileName in requiredFiles)
            {
                string fullPath = System.IO.Path.Combine(root, fileName);

                if (!File.Exists(fullPath))
                {
                    return false;
                }
            }

            return true;
        }

        public static bool CheckCudnnFiles()
        {
            // Only the bin\12.8 layout of v9.8 is checked for the eight cuDNN 9 DLLs; any missing
            // one gives false, and the flat bin layout is not considered.
            string root = @"C:\Program Files\NVIDIA\CUDNN\v9.8\bin\12.8";

            string[] requiredFiles =
            {
                "cudnn64_9.dll",
                "cudnn_adv64_9.dll",
                "cudnn_cnn64_9.dll",
                "cudnn_engines_precompiled64_9.dll",
                "cudnn_engines_runtime_compiled64_9.dll",
                "cudnn_graph64_9.dll",
                "cudnn_heuristic64_9.dll",
                "cudnn_ops64_9.dll"
            };

            foreach (string fileName in requiredFiles)
            {
                string fullPath = System.IO.Path.Combine(root, fileName);

                if (!File.Exists(fullPath))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
