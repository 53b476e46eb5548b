/*
 * General static helpers: path and version text for the running assembly, stripping text to ASCII
 * letters and digits, Vietnamese money words, accent removal, random identifiers, timestamp text
 * and e-mail syntax checks. ReadMoney walks the digits from the right in groups of three and
 * prepends words to its result. RemoveVNaccent maps each accented character to a base letter
 * through a shared read-only table.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace WelsaTro
{
    public class TGMTutil
    {
        #region Path utils
        /// <summary>
        /// Make sure last character is \ or empty
        /// </summary>
        public static string CorrectPath(string path)
        {
            // An empty path stays empty rather than becoming a lone backslash, and any other path
            // gains a trailing backslash only if it lacks one.
            if (path == "")
            {
                return "";
            }

            if (path[path.Length - 1] != '\\')
            {
                path += '\\';
            }

            return path;
        }

        /// <returns>Example: c:\a\b\</returns>
        public static string GetStartupPath()
        {
            // This is the location of the assembly that holds this code, and its folder is
            // returned with a trailing backslash.
            string executablePath = Assembly.GetExecutingAssembly().Location;
            string directoryPath = Path.GetDirectoryName(executablePath);
            return CorrectPath(directoryPath);
        }

        /// <returns>1.0</returns>
        public static string GetVersion()
        {
            var executable = Assembly.GetExecutingAssembly().Location;
            var versionInfo = FileVersionInfo.GetVersionInfo(executable);
            string version = versionInfo.FileVersion;

            string[] strSplit = version.Split('.');
            return $"{strSplit[0]}.{strSplit[1]}";
        }

        public static string GetPlaform()
        {
            // Pointer size reflects the running process, so a 32-bit process on 64-bit Windows
            // reports x86.
            return IntPtr.Size == 4 ? "x86" : "x64";
        }
        #endregion

        public static string ConvertToAlphanumeric(string str)
        {
            // Removes every character outside ASCII letters and digits, including spaces and
            // accented letters, so "Số 12-A" gives "S12A".
            str = Regex.Replace(str, "[^0-9a-zA-Z]+", "");
            return str;
        }

        public static string RemoveSpecialCharacter(string str)
        {
            // Same pattern as ConvertToAlphanumeric, so both return identical results.
            str = Regex.Replace(str, "[^0-9a-zA-Z]+", "");
            return str;
        }

        #region Đọc số thành chữ
        public static string ReadMoney(double inputNumber)
        {
            string[] Mang0_9 = new string[] { "không", "một", "hai", "ba", "bốn", "năm", "sáu", "bảy", "tám", "chín" };
            string[] Mang_DonViSo = new string[] { "", "ngàn", "triệu", "tỷ" }; 	// Dãy đơn vị số
            bool TamAm = false;		// NHỚ LÀ SỐ ÂM

            // Dãy số sẽ đọc
            string DOCSO = inputNumber.ToString("#");   // Bỏ phân cách thập phân
            // The custom format "#" rounds to a whole number and writes nothing for zero, so 0 and
            // small fractions return here.
            if (DOCSO == "" || DOCSO == "0") { return "Không đồng"; }   // Nếu dãy số rỗng, thì dựng lại

            double SoDoc = Convert.ToDouble(DOCSO);

            // Kiểm tra xem có phải là số Âm không???
            if (SoDoc < 0)
            {
                // The sign is dropped and remembered in TamAm, and the minus is cut from the digit
                // string, so every character parsed below is a digit.
                SoDoc = -SoDoc;
                DOCSO = DOCSO.Substring(1);
                TamAm = true;
            }

            int i = DOCSO.Length;
            // Words are prepended, so the result grows from the right, and the space placeholder
            // is trimmed off at the end.
            string ketqua = " ";

            if (i == 0)
                ketqua = Mang0_9[0] + ketqua;
            else
            {
                int DonVi;
                int Chuc;
                int Tram;
                // C_dvsDOCHANG indexes Mang_DonViSo for the current three-digit group: 0 is none,
                // 1 is ngàn, 2 is triệu and 3 is tỷ.
                int C_dvsDOCHANG = 0;

                while (i > 0)
                {
                    // Each pass takes up to three digits from the right as units, tens and
                    // hundreds. A digit that does not exist stays -1, which ends the loop below
                    // after the partial group.
                    Tram = Chuc = DonVi = -1;
                    DonVi = Convert.ToInt32(DOCSO.Substring(i - 1, 1));	// lay 1 ki tu tu cuoi sang ( dau phäy tính trong )
                    i--;
                    if (i > 0)
                    {
                        Chuc = Convert.ToInt32(DOCSO.Substring(i - 1, 1));
                        i--;
                        if (i > 0)
                        {
                            Tram = Convert.ToInt32(DOCSO.Substring(i - 1, 1));
                            i--;
                        }
                    }

                    // A group's unit word is written only when the group has a non-zero digit,
                    // except tỷ, which is always written so that higher groups read as multiples
                    // of it.
                    if ((DonVi > 0) || (Chuc > 0) || (Tram > 0) || (C_dvsDOCHANG == 3))
                    {
                        ketqua = Mang_DonViSo[C_dvsDOCHANG] + ketqua;
                    }

                    C_dvsDOCHANG += 1;
                    // After tỷ the index wraps to 1, so the group above reads ngàn tỷ, and
                    // 1000000000000 becomes "Một ngàn tỷ đồng".
                    if (C_dvsDOCHANG > 3) { C_dvsDOCHANG = 1; }

                    if ((DonVi == 1) && (Chuc > 1))
                    {
                        // A unit 1 after a ten of two or more reads mốt (21 is hai mươi mốt), and
                        // a 5 after any non-zero ten reads lăm (15 is mười lăm). Otherwise the
                        // plain digit word is used, and a zero unit adds nothing.
                        ketqua = "mốt " + ketqua;
                    }
                    else
                        if ((DonVi == 5) && (Chuc > 0))
                    {
                        ketqua = "lăm " + ketqua;
                    }
                    else
                    if (DonVi > 0)
                    {
                        ketqua = Mang0_9[DonVi] + " " + ketqua;
                    }

                    if (Chuc < 0)
                    {
                        break;
                    }
                    else
                    {
                        // A zero ten before a non-zero unit reads lẻ, so 1005 traces to "Một ngàn
                        // không trăm lẻ năm đồng".
                        if ((Chuc == 0) && (DonVi > 0))
                        { ketqua = "lẻ " + ketqua; }
                        if (Chuc == 1)
                        { ketqua = "mười " + ketqua; }
                        if (Chuc > 1)
                        { ketqua = Mang0_9[Chuc] + " mươi " + ketqua; }
                    }
                    if (Tram < 0) break;
                    else
                    {
                        // A full group with any non-zero digit always names its hundreds, even
                        // when that digit is zero, which gives không trăm inside larger numbers.
                        if ((Tram > 0) || (Chuc > 0) || (DonVi > 0))
                        { ketqua = Mang0_9[Tram] + " trăm " + ketqua; }
                    }
                    ketqua = " " + ketqua;
                }
            }

            ketqua = ketqua.Trim();

            if (TamAm == true) { ketqua = "Âm " + ketqua; }

            ketqua = ketqua[0].ToString().ToUpper() + ketqua.Substring(1);

            return ketqua + " đồng";
        }
        #endregion

        #region Bỏ dấu
        /// <summary>
        /// Row 0 holds the plain letters, and every later row i lists the accented forms that map
        /// to character i - 1 of row 0. So row 1 maps to 'a', row 11 (đ) maps to 'd' and row 14
        /// maps to 'Y'.
        /// </summary>
        readonly static string[] VietnameseSigns = new string[]
        {
            "aAeEoOuUiIdDyY",
            "áàạảãâấầậẩẫăắằặẳẵ",
            "ÁÀẠẢÃÂẤẦẬẨẪĂẮẰẶẲẴ",
            "éèẹẻẽêếềệểễ",
            "ÉÈẸẺẼÊẾỀỆỂỄ",
            "óòọỏõôốồộổỗơớờợởỡ",
            "ÓÒỌỎÕÔỐỒỘỔỖƠỚỜỢỞỠ",
            "úùụủũưứừựửữ",
            "ÚÙỤỦŨƯỨỪỰỬỮ",
            "íìịỉĩ",
            "ÍÌỊỈĨ",
            "đ",
            "Đ",
            "ýỳỵỷỹ",
            "ÝỲỴỶỸ"
        };

        /// <summary>
        /// Check if path is unicode
        /// In case unicode then opencv read file maybe error
        /// </summary>
        public static bool IsUnicodePath(string path)
        {
            // Kiểm tra từng ký tự trong chuỗi
            return path.Any(c => c > 127); // Ký tự Unicode sẽ có mã ASCII > 127
        }

        /// <summary>
        /// Remove unicode sign
        /// </summary>
        public static string RemoveVNaccent(string accentedStr)
        {
            if (string.IsNullOrEmpty(accentedStr))
            {
                return accentedStr;
            }

            string str = accentedStr;
            // Starts at 1 to skip the row of plain letters, and each accented character is
            // replaced everywhere in turn, so "Đường" becomes "Duong".
            for (int i = 1; i < VietnameseSigns.Length; i++)
            {
                for (int j = 0; j < VietnameseSigns[i].Length; j++)
                {
                    str = str.Replace(VietnameseSigns[i][j], VietnameseSigns[0][i - 1]);
                }
            }

            return str;
        }
        
        #endregion

        /// <summary>
        /// Random string
        /// </summary>
        /// <param name="length">Length of chars</param>
        public static string RandomString(int length)
        {
            string randomString;
            // A GUID in "N" format is 32 hex digits, so length must lie between 0 and 32, or
            // Substring throws ArgumentOutOfRangeException.
            randomString = Guid.NewGuid().ToString("N").Substring(0, length);
            return randomString;
        }

        /// <summary>
        /// Get current date time
        /// </summary>
        /// <param name="removeSpecialCharacter">Remove : in date time</param>
        public static string GetCurrentDateTime(bool removeSpecialCharacter)
        {
            DateTime now = DateTime.Now;
            string dateTimeFormat = "yyyy-MM-dd.HH:mm:ss";
            string dateTime = now.ToString(dateTimeFormat, System.Globalization.CultureInfo.InvariantCulture);            

            if (removeSpecialCharacter)
            {
                // Only the colons change, giving yyyy-MM-dd.HH-mm-ss, a form that Windows file
                // names accept.
                dateTime = dateTime.Replace(":", "-");
            }

            return dateTime;
        }

        /// <summary>
        /// Check valid email
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;

            // Loại bỏ khoảng trắng ở đầu và cuối
            email = email.Trim();

            try
            {
                // Sử dụng MailAddress để kiểm tra cú pháp
                var addr = new System.Net.Mail.MailAddress(email);

                // Đảm bảo chuỗi nhập vào không bị thay đổi (loại trừ các tên hiển thị)
                if (addr.Address != email)
                    return false;

                // Kiểm tra miền (domain) có dấu chấm
                string domain = addr.Host;
                // A host without a dot, such as user@localhost, is rejected here even though
                // MailAddress parses it.
                if (!domain.Contains("."))
                    return false;

                // Đảm bảo tên miền không bắt đầu hoặc kết thúc bằng dấu chấm
                if (domain.StartsWith(".") || domain.EndsWith("."))
                    return false;

                // Nếu qua hết tất cả điều kiện, chấp nhận cú pháp
                return true;
            }
            catch
            {
                // Nếu xảy ra lỗi (không parse được), email không hợp lệ
                return false;
            }
        }
    }
}
