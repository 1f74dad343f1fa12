/*
 * Reads and writes Recording rows. The search combines an optional inclusive date range with an
 * optional keyword match, and the insert stores name, number, time, duration and file path.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using Models.DModels;

namespace DAL
{
    /// <summary>
    /// 数据访问类:Recording
    /// </summary>
    public class RecordingDAL : ListDAL<Recordings>
    {
        /// <summary>
        /// Time is "yyyy-MM-dd HH:mm:ss", so its first ten characters are compared with the dates.
        /// </summary>
        public List<Recordings> GetRecordings(string startDate, string endDate, string keywords)
        {
            // DateRange adds the date parameters to this list, and the keyword parameter is added
            // after them.
            var parameters = new List<SQLiteParameter>();
            // With no dates this gives "1=1", so the keyword clause can always begin with "and".
            // Example: a stored time of "2024-05-03 14:00:00" compares as "2024-05-03" and falls
            // inside an end date of "2024-05-03".
            string where = DateRange("substr(Time,1,10)", startDate, endDate, parameters);
            if (!string.IsNullOrEmpty(keywords))
            {
                where += " and (RecordName like @keywords or Number like @keywords or Time like @keywords or Duration like @keywords)";
                parameters.Add(new SQLiteParameter("@keywords", "%" + keywords + "%"));
            }
            // With no dates and no keyword the clause stays "1=1" and every recording is returned.
            return GetModelList(where, "", parameters.ToArray());
        }

        public int AddRecording(Recordings recording, int IsGetId)
        {
            return Add(recording, "RecordName,Number,Time,Duration,FilePath", IsGetId);
        }
    }
}
