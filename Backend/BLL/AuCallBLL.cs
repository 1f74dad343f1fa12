using System.Collections.Generic;
using DAL;
using Models.DModels;

namespace BLL
{
    /// <summary>
    /// 业务类:自动拨打列表
    /// </summary>
    public class AuCallBLL
    {
        private readonly AuCallDAL dal = new AuCallDAL();

        public List<Auto_Call> GetCallHistoryInfos(string keywords) => dal.GetAuCalls(keywords);

        /// <summary>
        /// Stores the notes and the row's Au_Status; returns the rows changed.
        /// </summary>
        public int UpdateAuCallNotes(Auto_Call call, string notes) => dal.UpdateAuCallNotes(call, notes);

        /// <summary>
        /// Stores the number, name and notes; returns the rows changed.
        /// </summary>
        public int UpdateAuCallInfo(Auto_Call call) => dal.UpdateAuCallInfo(call);

        public string LogicDeleteCallId(List<int> ids) => dal.DeleteByIds(ids) > 0 ? "Y" : "N";

        public int AddCallRecordGetId(Auto_Call call) => dal.AddAuCall(call, 1);

        /// <summary>
        /// All rows in one transaction; returns the rows inserted.
        /// </summary>
        public int BatchInsertCall(List<Auto_Call> calls) => dal.BatchAddAuCalls(calls);
    }
}
