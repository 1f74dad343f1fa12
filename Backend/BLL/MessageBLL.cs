/*
 * Forwards message requests to MessageDAL: a keyword search over Number, Content and Timestamp, an
 * insert returning the new id, and a delete by keys answered "Y" when any row went.
 */
using System.Collections.Generic;
using DAL;
using Models.DModels;

namespace BLL
{
    /// <summary>
    /// 业务类:短信
    /// </summary>
    public class MessageBLL
    {
        private readonly MessageDAL dal = new MessageDAL();

        public List<Messages> GetMessagesInfos(string keywords) => dal.GetMessages(keywords);

        public int AddMessagesGetId(Messages message) => dal.AddMessage(message, 1);

        public string LogicDeleteMessageId(List<int> ids) => dal.DeleteByIds(ids) > 0 ? "Y" : "N";
    }
}
