/*
 * Machine identity. GetUDID hashes the Windows MachineGuid, which stays the same until Windows is
 * reinstalled, into a 32-character MD5 hex string. Where the registry has no MachineGuid, as under
 * Mono on Linux, the machine name is hashed instead.
 */
using System;
using Microsoft.Win32;

namespace WelsaTro
{
    public class TGMThardware
    {
        /// <summary>
        /// Mã định danh máy: MD5 của MachineGuid, hoặc của tên máy nếu không có
        /// </summary>
        public static string GetUDID()
        {
            object machineGuid = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography", "MachineGuid", null);
            string source = machineGuid != null ? machineGuid.ToString() : Environment.MachineName;
            return TGMTcrypto.HashMd5(source);
        }
    }
}
