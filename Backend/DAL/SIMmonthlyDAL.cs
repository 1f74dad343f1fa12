/*
 * Reads, updates and inserts per-month SIMmonthly rows identified by sim_number and stat_month,
 * using the inherited BaseDAL helpers for queries and inserts and SqlHelper for the update. The
 * two lookups handle missing input differently: one drops the month filter and the other returns
 * an empty list. An update rewrites only the call counters and timestamp of an existing row found
 * by id.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Models.DModels;
using DbUtility;

namespace DAL
{
    /// <summary>
    /// 数据访问类:SIMmonthly
    /// </summary>
    public class SIMmonthlyDAL : BaseDAL<SIMmonthly>
    {
        public List<SIMmonthly> GetSIMmonthlyInfos(string stat_month, string sim_number)
        {
            string fields = string.Empty;
            // With a stat_month, only that month's rows for sim_number are returned. With an empty
            // or null stat_month, the month filter is dropped and every month stored for
            // sim_number comes back.
            if (!string.IsNullOrEmpty(stat_month))
            {
                string where = "  (stat_month = @stat_month and sim_number = @sim_number) ";
                SQLiteParameter[] parameters = { new SQLiteParameter("@stat_month", stat_month), new SQLiteParameter("@sim_number", sim_number) };
                return GetModelList(where, fields, parameters);
            }
            else
            {
                string where = "  (sim_number = @sim_number) ";
                SQLiteParameter[] parameters = { new SQLiteParameter("@sim_number", sim_number) };
                return GetModelList(where, fields, parameters);
            }

        }

        public List<SIMmonthly> GetSIMMonthlyInfoByNumberAndMonth(string sim_number, string stat_month)
        {
            // Both keys are required. If either is empty or null, no query runs and an empty list,
            // never null, is returned.
            if (string.IsNullOrEmpty(sim_number) || string.IsNullOrEmpty(stat_month))
                return new List<SIMmonthly>();

            string fields = string.Empty;
            string where = "sim_number=@sim_number and stat_month=@stat_month";
            SQLiteParameter[] parameters = {
                new SQLiteParameter("@sim_number",sim_number),
                new SQLiteParameter("@stat_month",stat_month),
            };
            return GetModelList(where, fields, parameters);
        }

        /// <summary>
        /// 更新SIMMonthly数据到数据库
        /// </summary>
        public bool UpdateSIMMonthly(SIMmonthly simmonthly)
        {
            // The parameter names are camelCase while the columns are snake_case, so each @name in
            // the SQL below must match one declared here.
            SQLiteParameter[] parameters = {
            new SQLiteParameter("@outgoingCalls", simmonthly.outgoing_calls),
            new SQLiteParameter("@incomingCalls", simmonthly.incoming_calls),
            new SQLiteParameter("@totalSeconds", simmonthly.total_seconds),
            new SQLiteParameter("@totalCalls", simmonthly.total_calls),
            new SQLiteParameter("@lastUpdated", simmonthly.last_updated),
            new SQLiteParameter("@missedCalls", simmonthly.missed_calls),
            new SQLiteParameter("@id", simmonthly.id)
            };
            // sim_id, sim_number, stat_month and IsSelected are not in the SET list, so an update
            // never moves a row to another month or SIM.
            string sql = "UPDATE SIMmonthly SET outgoing_calls = @outgoingCalls, incoming_calls = @incomingCalls, " +
                         "total_seconds = @totalSeconds, total_calls = @totalCalls, last_updated = @lastUpdated, missed_calls = @missedCalls WHERE id = @id";
            int rows = SqlHelper.ExecuteNonQuery(sql, (int)CommandType.Text, parameters);
            // True when a row with the given id was updated, false when none matched.
            return rows > 0;
        }

        /// <summary>
        /// 添加SIMmonthly记录到数据库
        /// </summary>
        public int AddSIMmonthlyRecord(SIMmonthly simmonthly, int IsGetId)
        {
            // The inserted columns are listed here, last_updated as the update writes it.
            string fields = "sim_id,outgoing_calls,incoming_calls,missed_calls,total_seconds,last_updated,stat_month,IsSelected,sim_number,total_calls";
            // IsGetId is passed unchanged to the inherited Add along with the column list.
            return Add(simmonthly, fields, IsGetId);
        }
    }
}
