/*
 * Reads parking sessions from the SQLite Session table and exports them to Excel. Each query is
 * built as SQL text, with string values passed through EscapeSql, and is run by
 * TGMTsqlite.LoadData. A null result from LoadData on failure is treated as no rows. LoadSessions
 * filters by check-in date range, minimum score and plate text, and ExportExcel writes its result
 * into a TGMTexcel sheet. QueryByCard and FindByPlate expect at most one row with Status "Trong
 * bãi" and show a warning when they find more.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using WelsaTro;

namespace SmartCounter.SQL
{
    public class SessionMgr
    {
        /// <summary>
        /// Doubles each single quote so the value stays inside its SQL literal, e.g. O'K becomes
        /// O''K; null stays null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }

        public static List<Session> LoadSessions(DateTime fromDate, DateTime toDate, string plate = "", float score = 0f)
        {
            List<Session> list = new List<Session>();
            string sql = string.Format("select * from Session where {0}", "IsDeleted='0'");
            // A default DateTime has year 1, so passing default(DateTime) leaves this bound off.
            // The start is moved to midnight, so 14:30 on a day becomes 00:00:00 of that day.
            if (fromDate.Year > 1)
            {
                fromDate = new DateTime(fromDate.Year, fromDate.Month, fromDate.Day);
                sql += string.Format(" and {0}>= '{1}'", "CheckinTime", fromDate.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            if (toDate.Year > 1)
            {
                // The end is stretched to 23:59:59 so the whole last day is included. The bounds
                // are compared as text in SQLite, and this zero-padded format orders them by time.
                toDate = new DateTime(toDate.Year, toDate.Month, toDate.Day, 23, 59, 59);
                sql += string.Format(" and {0}<= '{1}'", "CheckinTime", toDate.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            if (score > 0f)
            {
                // The invariant culture keeps the decimal point as '.', so 0.5 is written 0.5 and
                // not 0,5.
                sql = sql + " and Score>=" + score.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }
            if (plate != "")
            {
                plate = plate.ToLower();
                // The text may appear anywhere inside Alphanumeric, so "12" matches any plate that
                // contains 12.
                sql += string.Format(" and Alphanumeric like '%{0}%'", EscapeSql(plate));
            }
            DataSet dataSet = TGMTsqlite.GetInstance().LoadData(sql);
            if (dataSet == null)
            {
                return list;
            }
            DataTable dataTable = dataSet.Tables[0];
            if (dataTable.Rows.Count == 0)
            {
                return list;
            }
            foreach (DataRow row in dataTable.Rows)
            {
                list.Add(new Session(row));
            }
            return list;
        }

        public static int CountTotalSession()
        {
            // Counts every row, whatever IsDeleted holds, and gives 0 when the query fails.
            string sql = string.Format("select * from Session", "");
            DataSet dataSet = TGMTsqlite.GetInstance().LoadData(sql);
            if (dataSet == null)
            {
                return 0;
            }
            return dataSet.Tables[0].Rows.Count;
        }

        public static Session QueryByCard(string cardID)
        {
            string sql = string.Format("select * from Session where {0} and {1}='{2}' and {3}='{4}'", "IsDeleted='0'", "Status", "Trong bãi", "CardID", EscapeSql(cardID));
            DataSet dataSet = TGMTsqlite.GetInstance().LoadData(sql);
            if (dataSet == null)
            {
                return null;
            }
            DataTable dataTable = dataSet.Tables[0];
            if (dataTable.Rows.Count == 0)
            {
                return null;
            }
            // Two or more matches show a message and return null, the same result a caller gets
            // when nothing matches.
            if (dataTable.Rows.Count > 1)
            {
                MessageBox.Show("Tìm thấy 2 lượt xe đang dùng thẻ " + cardID);
                return null;
            }
            DataRow dataRow = dataTable.Rows[0];
            Session session = new Session();
            session.id = int.Parse(dataRow["id"].ToString());
            session.Text = dataRow["Text"].ToString();
            session.Alphanumeric = dataRow["Alphanumeric"].ToString();
            session.CheckinTime = DateTime.Parse(dataRow["CheckinTime"].ToString());
            session.ImagePlatePath = dataRow["ImagePlatePath"].ToString();
            return new Session(dataRow);
        }

        public static Session FindByPlate(string plate)
        {
            if (plate == "")
            {
                return null;
            }
            // The plate is first converted by TGMTutil and must then equal AlphanumericIn exactly,
            // unlike the partial match in LoadSessions.
            string alphanumeric = TGMTutil.ConvertToAlphanumeric(plate);
            string sql = string.Format("select * from Session where {0} and {1}='{2}' and {3}='{4}'", "IsDeleted='0'", "AlphanumericIn", EscapeSql(alphanumeric), "Status", "Trong bãi");
            DataSet dataSet = TGMTsqlite.GetInstance().LoadData(sql);
            if (dataSet == null)
            {
                return null;
            }
            DataTable dataTable = dataSet.Tables[0];
            if (dataTable.Rows.Count == 0)
            {
                return null;
            }
            if (dataTable.Rows.Count > 1)
            {
                MessageBox.Show("Tìm thấy 2 lượt xe trong bãi có cùng biển số: " + plate);
                return null;
            }
            return new Session(dataTable.Rows[0]);
        }

        public static bool ExportExcel(string excelPath, DateTime fromDate, DateTime toDate, string search = "", float minScore = 0f, bool exportFullPath = true)
        {
            try
            {
                TGMTexcel excel = new TGMTexcel(excelPath);
                excel.AddSheet("Danh sach");
                string[] header = new string[8] { "STT", "Biển số", "Alphanumeric", "Giờ vào", "Score", "CameraID", "Ảnh biển số", "Ảnh toàn cảnh" };
                // The header goes on Excel row 1 and session i on row i+2 with serial number i+1,
                // so three sessions fill rows 2 to 4.
                excel.AddRow(0, 1, header);

                var sessions = LoadSessions(fromDate, toDate, search, minScore);
                for (int i = 0; i < sessions.Count; i++)
                {
                    Session session = sessions[i];
                    excel.AddRow(0, i + 2, session.ToArray(i + 1, exportFullPath));
                }

                // Columns are 1-based, so j runs from 1 to 8, giving each header cell a white
                // background with bold black text.
                for (int j = 1; j <= header.Length; j++)
                {
                    excel.SetAutoFitContent(0, j);
                    excel.SetStyle(0, 1, j, System.Drawing.Color.White, System.Drawing.Color.Black, bold: true);
                }

                // The borders cover the header and every data row, e.g. rows 1 to 4 by columns 1
                // to 8 for three sessions.
                excel.DrawTable(0, 1, 1, sessions.Count + 1, header.Length);
                excel.Save();
                return true;
            }
            catch (Exception)
            {
                // Any exception from loading, writing or saving returns false and gives no detail.
                return false;
            }
        }
    }
}
