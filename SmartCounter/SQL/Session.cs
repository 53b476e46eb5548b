/*
 * Maps one vehicle passage to a row of the SQLite Session table and back. A Session is either new
 * with id -1 or built from a DataRow of that table. Save inserts or updates depending on id, while
 * Insert always adds a row. Both build the SQL as text from escaped values and pass it to
 * TGMTsqlite. ToArray flattens a session into eight strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Data;
using System.Globalization;
using WelsaTro.TGMTutils;
using System.IO;
using System.Windows.Media.Media3D;
using System.Drawing;
using WelsaTro;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Image = System.Drawing.Image;

namespace SmartCounter.SQL
{
    public class AppearRow
    {
        public object[] Values;
    }
    public class Session
    {
        /// <summary>
        /// DisplayName sets the column header, and Browsable(false) hides the property when a list
        /// of sessions is bound to a grid.
        /// </summary>
        [DisplayName("ID")]
        public int id { get; set; }
        [DisplayName("Biển số")]
        public string Text { get; set; }
        [Browsable(false)]
        public string Alphanumeric { get; set; }
        [DisplayName("Giờ vào")]
        public DateTime CheckinTime { get; set; }
        [Browsable(false)]
        public string ImagePlatePath { get; set; }
        public string ImageFramePath { get; set; }
        public string ImageTruckPath { get; set; }
        public float Score { get; set; }
        public string CameraID { get; set; }
        public string ProductName { get; set; }
        [Browsable(false)]
        public bool SentToSheet { get; set; }
        public bool SentToCloud { get; set; }
        public bool IsDeleted { get; set; }
        public Session()
        {
            // An id of -1 marks a session not yet stored; Save uses it to choose INSERT over
            // UPDATE.
            id = -1;
            CheckinTime = DateTime.Now;
            SentToSheet = false;
            SentToCloud = false;
            IsDeleted = false;
        }

        public Session(DataRow row)
        {
            // Column text is parsed with the current culture, so a missing column or an unparsable
            // id, date or score throws.
            id = int.Parse(row["id"].ToString());
            Text = row["Text"].ToString();
            Alphanumeric = row["Alphanumeric"].ToString();
            CheckinTime = DateTime.Parse(row["CheckinTime"].ToString());
            ImagePlatePath = row["ImagePlatePath"].ToString();
            ImageFramePath = row["ImageFramePath"].ToString();
            ImageTruckPath = row["ImageTruckPath"].ToString();
            Score = float.Parse(row["Score"].ToString());
            CameraID = row["CameraID"].ToString();
            ProductName = row["ProductName"].ToString();
            // Accepts both "1" and "True" because the save queries write bools through
            // string.Format, which renders them as True or False.
            SentToSheet = row["SentToSheet"].ToString() == "1" || row["SentToSheet"].ToString() == "True" ? true : false;
            SentToCloud = row["SentToCloud"].ToString() == "1" || row["SentToCloud"].ToString() == "True" ? true : false;
            // IsDeleted is never read from or written to the table, so it is always false after
            // loading.
            IsDeleted = false;
        }

        /// <summary>
        /// Doubles each single quote, so O'Neil becomes O''Neil inside the quoted literal. Null
        /// stays null, and string concatenation then adds nothing in its place.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public bool Insert()
        {
            // id is ignored, so every call adds a new row. The time is stored to the second, so
            // 08:15:30.742 becomes 08:15:30.
            string query = "INSERT INTO Session(Text, Alphanumeric, CheckinTime, ImagePlatePath, ImageFramePath, ImageTruckPath, Score, CameraID, ProductName, SentToSheet, SentToCloud) VALUES('" + Escape(Text) + "','" + Escape(Alphanumeric) + "','" + CheckinTime.ToString("yyyy-MM-dd HH:mm:ss") + "'," + string.Format("'{0}','{1}','{2}','{3}','{4}','{5}','{6}',", Escape(ImagePlatePath), Escape(ImageFramePath), Escape(ImageTruckPath), Score.ToString(CultureInfo.InvariantCulture), Escape(CameraID), Escape(ProductName), SentToSheet) + string.Format("{0})", SentToCloud);
            return TGMTsqlite.GetInstance().ExecuteNonQuery(query) > 0;
        }

        public bool Save()
        {
            string query = "";
            // Only id decides the branch. An insert sets id to the new row's, so a second Save
            // updates that row.
            if (id == -1)
            {
                query = "INSERT INTO Session(Text, Alphanumeric, CheckinTime, ImagePlatePath, ImageFramePath, ImageTruckPath, Score, CameraID, ProductName, SentToSheet, SentToCloud) VALUES('" + Escape(Text) + "','" + Escape(Alphanumeric) + "','" + CheckinTime.ToString("yyyy-MM-dd HH:mm:ss") + "'," + string.Format("'{0}','{1}','{2}','{3}','{4}','{5}','{6}',", Escape(ImagePlatePath), Escape(ImageFramePath), Escape(ImageTruckPath), Score.ToString(CultureInfo.InvariantCulture), Escape(CameraID), Escape(ProductName), SentToSheet) + string.Format("{0})", SentToCloud);
                id = (int)TGMTsqlite.GetInstance().ExecuteInsert(query);
                return id != -1;
            }
            else//'Text' get PlateText
            {
                // Rewrites every stored column, including ProductName, on the row whose id
                // matches.
                query = string.Format("UPDATE Session set Text='" + Escape(Text) + "',Alphanumeric='" + Escape(Alphanumeric) + "',CheckinTime='" + CheckinTime.ToString("yyyy-MM-dd HH:mm:ss") + "', ImagePlatePath='" + Escape(ImagePlatePath) + "', ImageFramePath='" + Escape(ImageFramePath) + "', ImageTruckPath='" + Escape(ImageTruckPath) + "', " + string.Format("Score='{0}', ", Score.ToString(CultureInfo.InvariantCulture)) + "CameraID='" + Escape(CameraID) + "', ProductName='" + Escape(ProductName) + "', " + string.Format("SentToSheet='{0}', ", SentToSheet) + string.Format("SentToCloud='{0}' ", SentToCloud) + "where" + string.Format(" id='{0}'", id));
            }
            
            return TGMTsqlite.GetInstance().ExecuteNonQuery(query) > 0;
        }

        /// <summary>
        /// Returns eight cells in fixed order: index, Text, Alphanumeric, time as HH:mm:ss
        /// dd/MM/yyyy, score, camera, plate image path and frame image path. ImageTruckPath is left
        /// out. With fullPath false each path shrinks to its file name, so a\b\c.jpg becomes c.jpg.
        /// </summary>
        public string[] ToArray(int index, bool fullPath = true)
        {
            return new List<string>(){
                    index.ToString(),
                    this.Text,
                    this.Alphanumeric,
                    this.CheckinTime.ToString("HH:mm:ss dd/MM/yyyy"),
                    this.Score.ToString(),
                    this.CameraID.ToString(),
                    fullPath ? this.ImagePlatePath : Path.GetFileName(this.ImagePlatePath),
                    fullPath ? this.ImageFramePath : Path.GetFileName(this.ImageFramePath)
                }.ToArray();
        }
    }
}
