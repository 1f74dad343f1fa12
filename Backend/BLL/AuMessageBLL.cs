using System.Collections.Generic;
using DAL;
using Models.DModels;

namespace BLL
{
    /// <summary>
    /// 业务类:自动短信列表
    /// </summary>
    public class AuMessageBLL
    {
        private readonly AuMessageDAL dal = new AuMessageDAL();

        public List<Auto_Messages> GetMessagesInfos(string keywords) => dal.GetAuMessages(keywords);

        public int AddMessagesGetId(Auto_Messages message) => dal.AddAuMessage(message, 1);

        public string LogicDeleteMessageId(List<int> ids) => dal.DeleteByIds(ids) > 0 ? "Y" : "N";

        /// <summary>
        /// All rows in one transaction; returns the rows inserted.
        /// </summary>
        public int BatchInsertMessages(List<Auto_Messages> messages) => dal.BatchAddAuMessages(messages);
    }
}
