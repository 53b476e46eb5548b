/*
 * Per-user settings kept in the registry under HKEY_CURRENT_USER\Software\<appName>. Init names the
 * application once at start-up; every read opens the key afresh and falls back to the caller's
 * default when the key or the value is missing, and SaveValue creates the key when needed. Mono
 * emulates the registry with files in the user's profile, so the same code runs there.
 */
using System.Globalization;
using Microsoft.Win32;

namespace WelsaTro
{
    public class TGMTregistry
    {
        private static TGMTregistry m_instance;
        private string m_appName;

        private TGMTregistry()
        {
        }

        public static TGMTregistry GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new TGMTregistry();
            }
            return m_instance;
        }

        /// <summary>
        /// Đặt tên ứng dụng, các giá trị nằm trong HKCU\Software\&lt;appName&gt;
        /// </summary>
        public void Init(string appName)
        {
            m_appName = appName;
        }

        private string GetKeyPath()
        {
            return "Software\\" + m_appName;
        }

        /// <summary>
        /// Đọc chuỗi, trả về defaultValue nếu không có key hoặc giá trị
        /// </summary>
        public string ReadString(string name, string defaultValue)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(GetKeyPath()))
            {
                if (key == null)
                {
                    return defaultValue;
                }

                // A DWORD saved from an int comes back as an int and is given as its digits.
                object value = key.GetValue(name);
                if (value == null)
                {
                    return defaultValue;
                }

                return value.ToString();
            }
        }

        /// <summary>
        /// Đọc số nguyên, trả về defaultValue nếu không có hoặc không phải số
        /// </summary>
        public int ReadInt(string name, int defaultValue)
        {
            string text = ReadString(name, null);
            int result;
            if (text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }

            return defaultValue;
        }

        /// <summary>
        /// Lưu giá trị, tạo key nếu chưa có
        /// </summary>
        public void SaveValue(string name, object value)
        {
            // An int is stored as a DWORD and a string as REG_SZ, as RegistryKey.SetValue decides.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(GetKeyPath()))
            {
                key.SetValue(name, value);
            }
        }
    }
}
