/*
 * Reads and writes SIMinfo rows, using the inherited BaseDAL helpers for lookups and inserts and
 * SqlHelper directly for the number update. Every value reaches SQL as a named SQLite parameter.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Models.DModels;
using DbUtility;

namespace DAL
{
    /// <summary>
    /// 数据访问类:SIMINFO
    /// </summary>
    public class SIMinfoDAL : BaseDAL<SIMinfo>
    {
        public List<SIMinfo> GetSIMInfos(string keywords)
        {
            string fields = string.Empty;
            string where = "";
            // A non-empty keyword is wrapped as %keyword%, and the single @keywords parameter is
            // matched with LIKE against five columns. For example, "138" matches any row with 138
            // anywhere in any of them, and % or _ typed in the keyword also act as wildcards.
            if (!string.IsNullOrEmpty(keywords))
            {
                where += "  (iccid like @keywords or sim_number like @keywords or carrier like @keywords or sim_total_time like @keywords or IsSelected like @keywords) ";
                SQLiteParameter[] parameters = { new SQLiteParameter("@keywords", "%" + keywords + "%") };
                return GetModelList(where, fields, parameters);
            }
            else
                return GetModelList(where, fields);
        }

        public List<SIMinfo> GetSimInfoByIccid(string iccid)
        {
            // An empty or null iccid returns null rather than an empty list.
            if (string.IsNullOrEmpty(iccid)) return null;

            string fields = string.Empty;
            string where = $"iccid=@iccid ";
            SQLiteParameter[] parameters = { new SQLiteParameter("@iccid", iccid) };
            return GetModelList(where, fields, parameters);
        }

        /// <summary>
        /// 更新SIM号码到数据库
        /// </summary>
        public bool UpdateSIMRecord(SIMinfo siminfo)
        {
            SQLiteParameter[] parameters = {
            new SQLiteParameter("@sim_number", siminfo.sim_number),
            new SQLiteParameter("@id", siminfo.id)
            };
            string sql = "UPDATE SIMinfo SET sim_number = @sim_number WHERE id = @id";
            int rows = SqlHelper.ExecuteNonQuery(sql, (int)CommandType.Text, parameters);
            // True when at least one row with that id was updated; an unknown id gives false.
            return rows > 0;
        }

        /// <summary>
        /// 添加SIM记录到数据库
        /// </summary>
        public int AddSIMRecord(SIMinfo siminfo, int IsGetId)
        {
            // id is not among the inserted columns, and IsGetId is passed unchanged to Add.
            string fields = "iccid,sim_number,carrier,sim_total_time,IsSelected";
            return Add(siminfo, fields, IsGetId);
        }
    }
}
