/*
 * Wraps a SQLite file named esapp.db whose MOBILE_DETAIL table lists phone models with model, USB,
 * HID, VID and vendor values. The shared instance from getInstance needs setPath before any other
 * call, because every query uses the connection string built there. import rebuilds the table from
 * an encrypted payload file, replacing all rows and then stamping a version that getVersion reads
 * back. The query methods turn matching rows into MobilePhone arrays, using exact matches or LIKE
 * substring matches, with the vague variant adding collate NOCASE.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using WebDataType;
using Logger;
using ByteStreamParsing;
using Crypto;
using System.Runtime.CompilerServices;

namespace AssistantDataProvider
{
    public class MobileDatabase
    {
        /// <summary>
        /// Holds a full SQLite connection string rather than a bare path. It stays null until
        /// setPath runs.
        /// </summary>
        private String pathAndFilename;

        private static MobileDatabase instance;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MobileDatabase getInstance()
        {
            // Creates the shared instance lazily on the first call. Later calls return the same
            // object with whatever path has been set on it.
            if (instance == null)
            {
                instance = new MobileDatabase();
            }
            return instance;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void setPath(string path)
        {
            // Example: path "data" gives "Data Source=data\esapp.db" on Windows.
            pathAndFilename = "Data Source=" + System.IO.Path.Combine(path, "esapp.db");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getVersion()
        {
            return SQLiteUtil.getVerison(pathAndFilename);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool import(string version, string path)
        {
            try
            {
                string line = string.Empty;
                string sql = string.Empty;
                // Each payload read from the file is one record. It is passed through
                // decBytesPlusBase64, decoded as UTF-8 and split into column values. A payload for
                // which that call returns null is skipped.
                using (TrailerStream pfa = new TrailerStream(path))
                {
                    byte[] buffer = null;
                    byte[] decBytes = null;
                    while ((buffer = pfa.ReadPayload()) != null)
                    {
                        decBytes = UtilitySingleton.GetInstance().decBytesPlusBase64(buffer);
                        if (decBytes != null)
                        {
                            line = Encoding.UTF8.GetString(decBytes);
                            string[] strDecLines = getData(line);
                            if (strDecLines != null)
                            {
                                // All records are appended into one SQL string of INSERT
                                // statements, which runs later in a single call. The INSERT has no
                                // column list, so a record whose field count differs from the
                                // table's six columns makes execution fail and import return
                                // false.
                                sql += "Insert into\"MOBILE_DETAIL\" values(";
                                for (int i = 0; i < strDecLines.Length; i++)
                                {
                                    // Each value is single-quoted with inner quotes doubled, so
                                    // O'Neil becomes 'O''Neil',.
                                    string temp = "\'" + strDecLines[i].Replace("'", "''") + "\'" + ",";
                                    sql += temp;
                                }
                                // Removes the trailing comma after the last value. For example,
                                // fields a,b build values('a','b', and this trims it to
                                // values('a','b' before the closing parenthesis is added.
                                sql = sql.Remove(sql.LastIndexOf(','));
                                sql += ");";
                            }
                            else
                            {
                                Logger.Logger.GetLogger(this).Info("Decryption data subscript out of bounds or mobilePhone.dat is empty");
                            }
                        }
                    }
                }
                // If the table is missing, it is created with six TEXT columns and the inserts
                // then run. Otherwise the old rows are deleted and the new ones inserted in one
                // batch wrapped in BEGIN TRANSACTION and COMMIT.
                if (SQLiteUtil.TableIsExist(pathAndFilename, "MOBILE_DETAIL") != 1)
                {
                    string createSql = "Create table \"MOBILE_DETAIL\" ( [MODEL_ID] TEXT,[MODEL_NAME] TEXT,[USB_ID] TEXT,[HID] TEXT, [VID] TEXT, [VENDOR_NAME] TEXT);";
                    SQLiteUtil.ExecuteNonQuery(pathAndFilename, createSql, CommandType.Text);
                    SQLiteUtil.ExecuteNonQuery(pathAndFilename, sql, CommandType.Text);
                }
                else
                {
                    string deleteSql = "delete from MOBILE_DETAIL";
                    SQLiteUtil.ExecuteNonQuery(pathAndFilename, "BEGIN TRANSACTION;" + deleteSql + ";" + sql + "COMMIT;", CommandType.Text);
                }
                // The version is written only after the data step. import returns true only if
                // that write succeeds, and any exception along the way yields false.
                if (SQLiteUtil.setVerison(pathAndFilename, version))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string[] getData(string line)
        {
            // Plain comma split with no quote handling. "a,b,c" gives three values, and a value
            // that itself contains a comma becomes two fields.
            string[] strArr = line.Split(',');
            string[] strRes = strArr;
            return strRes;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool has(string column_name, string value)
        {
            DataSet dataSet = readDataBase(column_name, value);
            // True only when the query returned a table with at least one row.
            return dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DataSet readDataBase(string column_name, string value)
        {
            // Builds an equality query by substituting the placeholders. Only the value is quoted
            // and has its single quotes doubled, and a null value is matched as an empty string.
            // column_name is inserted as given, so callers pass a raw column name such as USB_ID.
            string sql = "select * from MOBILE_DETAIL where %column_name='%value'".Replace("%column_name", column_name).Replace("%value", (value ?? string.Empty).Replace("'", "''"));
            DataSet dataSet = SQLiteUtil.ExecuteDataSet(pathAndFilename, sql, CommandType.Text);
            return dataSet;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MobilePhone[] queryByUsbId(string inUsbId)
        {
            try
            {
                // Errors from the query or the mapping are logged and become a null result.
                // Callers must therefore tell null (failure) apart from an empty array (no match).
                DataSet dataSet = readDataBase("USB_ID", inUsbId);
                return CovertDataSetToQueryMobilePhone(dataSet);
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("The value format of data is not valid", ex);
                return null;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static MobilePhone[] CovertDataSetToQueryMobilePhone(DataSet dsGetMp)
        {
            // Maps each row to a MobilePhone by reflection. Every column whose name matches a
            // MobilePhone property sets that property to the cell's string form, and other columns
            // are ignored.
            List<MobilePhone> mpList = new List<MobilePhone>();
            foreach (DataTable dtable in dsGetMp.Tables)
            {
                foreach (DataRow drow in dtable.Rows)
                {
                    MobilePhone mp = new MobilePhone();
                    foreach (DataColumn dcol in dtable.Columns)
                    {
                        string strColName = dcol.ColumnName;
                        // A DBNull cell becomes an empty string through ToString.
                        string value = drow[dcol].ToString();
                        System.Reflection.PropertyInfo property = mp.GetType().GetProperty(strColName);
                        if (property != null)
                        {
                            property.SetValue(mp, value, null);
                        }
                    }
                    mpList.Add(mp);
                }
            }
            return mpList.ToArray();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MobilePhone[] queryByModelName(string inModelName)
        {
            try
            {
                // Substring match: input "Note" matches any MODEL_NAME containing it, and null or
                // empty input matches every row. Quotes are doubled, but % and _ in the input
                // still act as LIKE wildcards.
                string sql = "select * from MOBILE_DETAIL where MODEL_NAME like '%" + (inModelName ?? string.Empty).Replace("'", "''") + "%'";
                DataSet dataSet = SQLiteUtil.ExecuteDataSet(pathAndFilename, sql, CommandType.Text);
                ArrayList arrlist = new ArrayList();
                foreach (DataTable dtable in dataSet.Tables)
                {
                    foreach (DataRow drow in dtable.Rows)
                    {
                        MobilePhone mp = new MobilePhone();
                        foreach (DataColumn dcol in dtable.Columns)
                        {
                            // Same column-to-property mapping as CovertDataSetToQueryMobilePhone,
                            // written as an explicit switch. Columns not listed are skipped.
                            switch (dcol.ColumnName)
                            {
                                case "MODEL_ID":
                                    mp.MODEL_ID = drow[dcol].ToString();
                                    break;
                                case "MODEL_NAME":
                                    mp.MODEL_NAME = drow[dcol].ToString();
                                    break;
                                case "USB_ID":
                                    mp.USB_ID = drow[dcol].ToString();
                                    break;
                                case "HID":
                                    mp.HID = drow[dcol].ToString();
                                    break;
                                case "VID":
                                    mp.VID = drow[dcol].ToString();
                                    break;
                                case "VENDOR_NAME":
                                    mp.VENDOR_NAME = drow[dcol].ToString();
                                    break;
                                default:
                                    break;
                            }
                        }
                        arrlist.Add(mp);
                    }
                }
                return (MobilePhone[])arrlist.ToArray(typeof(MobilePhone));
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("LightDatabase exception occurred while executing searchByModelName", ex);
                return null;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MobilePhone[] queryByVagueModelName(string inVagueModelName)
        {
            try
            {
                // Same query and mapping as queryByModelName, except that collate NOCASE is
                // applied to the comparison.
                string sql = "select * from MOBILE_DETAIL where MODEL_NAME like '%" + (inVagueModelName ?? string.Empty).Replace("'", "''") + "%' collate NOCASE";
                DataSet dataSet = SQLiteUtil.ExecuteDataSet(pathAndFilename, sql, CommandType.Text);
                ArrayList arrlist = new ArrayList();
                foreach (DataTable dtable in dataSet.Tables)
                {
                    foreach (DataRow drow in dtable.Rows)
                    {
                        MobilePhone mp = new MobilePhone();
                        foreach (DataColumn dcol in dtable.Columns)
                        {
                            switch (dcol.ColumnName)
                            {
                                case "MODEL_ID":
                                    mp.MODEL_ID = drow[dcol].ToString();
                                    break;
                                case "MODEL_NAME":
                                    mp.MODEL_NAME = drow[dcol].ToString();
                                    break;
                                case "USB_ID":
                                    mp.USB_ID = drow[dcol].ToString();
                                    break;
                                case "HID":
                                    mp.HID = drow[dcol].ToString();
                                    break;
                                case "VID":
                                    mp.VID = drow[dcol].ToString();
                                    break;
                                case "VENDOR_NAME":
                                    mp.VENDOR_NAME = drow[dcol].ToString();
                                    break;
                                default:
                                    break;
                            }
                        }
                        arrlist.Add(mp);
                    }
                }
                return (MobilePhone[])arrlist.ToArray(typeof(MobilePhone));
            }
            catch (Exception ex)
            {
                Logger.Logger.GetLogger(this).Error("LightDatabase exception occurred while executing searchByVagueModelName", ex);
                return null;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int getMobileModelCount()
        {
            string sql = "SELECT * FROM MOBILE_DETAIL";
            DataSet dataSet = SQLiteUtil.ExecuteDataSet(pathAndFilename, sql, CommandType.Text);
            // Counts the rows by loading the whole table and reading the row count of the first
            // result table.
            return dataSet.Tables[0].Rows.Count;
        }
    }
}
