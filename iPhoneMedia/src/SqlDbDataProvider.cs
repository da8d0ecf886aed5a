/*
 * Reads SMS records from a SQLite database into SmsInfo lists by way of SQLiteHelper. It works
 * with two table layouts. SmsSelect500 reads the number and flags straight from the message table.
 * SmsSelect maps each handle_id to a number through the handle table. Both turn the date column's
 * digit string into a DateTime with GetDateTime.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace iPhoneMedia {
	public class SqlDbDataProvider {
		/// <summary>
		/// Kept only to build the connection string in sql.
		/// </summary>
		private string DBPATH;

		private string sql;

		/// <summary>
		/// Holds the one instance that Instance hands out.
		/// </summary>
		private static SqlDbDataProvider _Instance = null;

		public SqlDbDataProvider(string _DBPATH)
		{
			this.DBPATH = _DBPATH;
			this.sql = "Data Source=" + this.DBPATH;
		}
		/// <summary>
		/// Expects at least 14 characters laid out as yyyyMMddHHmmss and rebuilds them as
		/// "yyyy-MM-dd HH:mm:ss" for parsing.
		/// </summary>
		public DateTime GetDateTime(string str)
		{
			try
			{
				DateTime result = DateTime.Now;
				// If the rebuilt text does not parse, TryParse sets result to DateTime.MinValue,
				// so the Now value above survives only when parsing succeeds.
				DateTime.TryParse(string.Concat(new string[]
				{
					str.Substring(0, 4),
					"-",
					str.Substring(4, 2),
					"-",
					str.Substring(6, 2),
					" ",
					str.Substring(8, 2),
					":",
					str.Substring(10, 2),
					":",
					str.Substring(12, 2)
				}), out result);
				return result;
			}
			catch
			{
				// Reached when the input is shorter than 14 characters or null, since Substring or
				// the call on str throws.
				return DateTime.Now;
			}
		}
		public List<SmsInfo> SmsSelect500()
		{
			DataSet dataSet = SQLiteHelper.ExecuteDataSet(this.sql, "Select address,date,text,flags from message order by address desc", null);
			if (dataSet.Tables.Count <= 0)
			{
				return null;
			}
			List<SmsInfo> list = new List<SmsInfo>();
			DataTable dataTable = dataSet.Tables[0];
			for (int i = 0; i < dataTable.Rows.Count; i++)
			{
				SmsInfo smsInfo = new SmsInfo();
				smsInfo.MobilePhoneNumber = dataTable.Rows[i]["address"].ToString();
				smsInfo.SendTime = this.GetDateTime(dataTable.Rows[i]["date"].ToString());
				smsInfo.SmsContent = dataTable.Rows[i]["text"].ToString();
				// Only a flags value of "33" sets a type. Any other value leaves SendSmsType as
				// SmsInfo sets it.
				if (dataTable.Rows[i]["flags"].ToString() == "33")
				{
					smsInfo.SendSmsType = SmsType.failure;
				}
				list.Add(smsInfo);
			}
			return list;
		}
		public List<SmsInfo> SmsSelect()
		{
			DataSet dataSet = SQLiteHelper.ExecuteDataSet(this.sql, "Select handle_id,date,error ,text,is_read,is_sent from message order by date desc", null);
			if (dataSet.Tables.Count <= 0)
			{
				return null;
			}
			List<SmsInfo> list = new List<SmsInfo>();
			DataTable dataTable = dataSet.Tables[0];
			for (int i = 0; i < dataTable.Rows.Count; i++)
			{
				SmsInfo smsInfo = new SmsInfo();
				int num = int.Parse(dataTable.Rows[i]["handle_id"].ToString());
				// Rows with handle_id 0 are skipped entirely and never added.
				if (num != 0)
				{
					// Runs one extra query per message to fetch that handle's number.
					object obj = SQLiteHelper.ExecuteScalar(this.sql, "Select id from handle where ROWID=" + num, null);
					smsInfo.MobilePhoneNumber = obj.ToString();
					smsInfo.SendTime = this.GetDateTime(dataTable.Rows[i]["date"].ToString());
					smsInfo.SmsContent = dataTable.Rows[i]["text"].ToString();
					// An error of "4" wins over is_sent, and is_read is checked only for received
					// messages.
					if (dataTable.Rows[i]["error"].ToString() == "4")
					{
						smsInfo.SendSmsType = SmsType.failure;
					}
					else if (dataTable.Rows[i]["is_sent"].ToString() == "1")
					{
						smsInfo.SendSmsType = SmsType.TheSender;
					}
					else
					{
						if (dataTable.Rows[i]["is_read"].ToString() == "1")
						{
							smsInfo.Isread = true;
						}
						smsInfo.SendSmsType = SmsType.receipt;
					}
					list.Add(smsInfo);
				}
			}
			return list;
		}
		public static SqlDbDataProvider Instance(string _DBPATH)
		{
			// The first path passed in wins, and later calls ignore their argument.
			if (_Instance == null)
			{
				SqlDbDataProvider._Instance = new SqlDbDataProvider(_DBPATH);
			}
			return SqlDbDataProvider._Instance;
		}
	}
}
