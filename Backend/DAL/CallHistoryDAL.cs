/*
 * Reads and writes Call_history rows. It searches four columns for a keyword and inserts a call
 * with its category, number, time and talk time.
 */
using System.Collections.Generic;
using Models.DModels;

namespace DAL
{
    /// <summary>
    /// 数据访问类:Call_history
    /// </summary>
    public class CallHistoryDAL : ListDAL<Call_historys>
    {
        public List<Call_historys> GetCallHistorys(string keywords)
        {
            // Time is matched as text, so a keyword such as "2024-05" finds every call made in
            // that month.
            return GetModelListByKeywords(keywords, "  (Category like @keywords or Number like @keywords or Time like @keywords or Talk_time like @keywords) ");
        }

        public int AddCallHistory(Call_historys call, int IsGetId)
        {
            return Add(call, "Category,Number,Time,Talk_time", IsGetId);
        }
    }
}
