/*
 * Passes call-history requests straight to CallHistoryDAL: a keyword search, an insert that
 * returns the new CallID and writes it onto the model, and a delete by keys reported as "Y" or
 * "N".
 */
using System.Collections.Generic;
using DAL;
using Models.DModels;

namespace BLL
{
    /// <summary>
    /// 业务类:通话记录
    /// </summary>
    public class CallHistoryBLL
    {
        private readonly CallHistoryDAL dal = new CallHistoryDAL();

        public List<Call_historys> GetCallHistoryInfos(string keywords) => dal.GetCallHistorys(keywords);

        public int AddCallRecordGetId(Call_historys call) => dal.AddCallHistory(call, 1);

        public string LogicDeleteCallId(List<int> ids) => dal.DeleteByIds(ids) > 0 ? "Y" : "N";
    }
}
