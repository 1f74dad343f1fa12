/*
 * Reads and writes per-day SIM statistics. It lists rows by optional date range and optional
 * ICCID, finds the rows for one SIM and one day, updates the counters of a row by id, and inserts
 * a full row. Dates are compared as "yyyy-MM-dd" text, which orders the same as the dates
 * themselves.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Models.DModels;
using DbUtility;

namespace DAL
{
    /// <summary>
    /// 数据访问类:SIMdaily; a row keeps its SIM's ICCID in sim_number.
    /// </summary>
    public class SIMdailyDAL : ListDAL<SIMdaily>
    {
        /// <summary>
        /// stat_date between the dates, each optional; an empty or null ICCID reads every SIM.
        /// </summary>
        public List<SIMdaily> GetSIMdailyInfos(string startDate, string endDate, string iccid)
        {
            // DateRange adds its parameters to this list, and the ICCID parameter follows them.
            var parameters = new List<SQLiteParameter>();
            string where = DateRange("stat_date", startDate, endDate, parameters);
            // The ICCID is matched exactly, not as a substring as in the keyword searches.
            if (!string.IsNullOrEmpty(iccid))
            {
                where += " and sim_number = @sim_number";
                parameters.Add(new SQLiteParameter("@sim_number", iccid));
            }
            return GetModelList(where, "", parameters.ToArray());
        }

        /// <summary>
        /// Returns a list, which is empty when that SIM has no row for the day and can hold more
        /// than one row if several were added for the same day.
        /// </summary>
        public List<SIMdaily> GetSIMdailyInfoByNumberAndDay(string sim_number, string stat_date)
        {
            SQLiteParameter[] parameters = {
                new SQLiteParameter("@sim_number", sim_number),
                new SQLiteParameter("@stat_date", stat_date),
            };
            // Both values are compared exactly, so the day must be in the same text form that was
            // stored in stat_date.
            return GetModelList("sim_number=@sim_number and stat_date=@stat_date", "", parameters);
        }

        public bool UpdateSIMDaily(SIMdaily simdaily)
        {
            // Only the counters and last_updated are bound; the row is chosen by id, not by SIM
            // and day.
            SQLiteParameter[] parameters = {
            new SQLiteParameter("@outgoingCalls", simdaily.outgoing_calls),
            new SQLiteParameter("@incomingCalls", simdaily.incoming_calls),
            new SQLiteParameter("@totalSeconds", simdaily.total_seconds),
            new SQLiteParameter("@totalCalls", simdaily.total_calls),
            new SQLiteParameter("@lastUpdated", simdaily.last_updated),
            new SQLiteParameter("@missedCalls", simdaily.missed_calls),
            new SQLiteParameter("@id", simdaily.id)
            };
            // sim_id, stat_date and sim_number stay as added.
            string sql = "UPDATE SIMdaily SET outgoing_calls = @outgoingCalls, incoming_calls = @incomingCalls, " +
                         "total_seconds = @totalSeconds, total_calls = @totalCalls, last_updated = @lastUpdated, missed_calls = @missedCalls WHERE id = @id";
            // False when no row has that id.
            return SqlHelper.ExecuteNonQuery(sql, (int)CommandType.Text, parameters) > 0;
        }

        public int AddSIMdailyRecord(SIMdaily simdaily, int IsGetId)
        {
            // Every column except the key is written, so the model must carry sim_id, sim_number
            // and stat_date before it is added.
            string fields = "sim_id,outgoing_calls,incoming_calls,missed_calls,total_seconds,last_updated,stat_date,sim_number,total_calls";
            return Add(simdaily, fields, IsGetId);
        }
    }
}
