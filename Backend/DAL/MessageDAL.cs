/*
 * Reads and writes Message rows. It searches number, content and timestamp for a keyword, and
 * inserts the three columns.
 */
using System.Collections.Generic;
using Models.DModels;

namespace DAL
{
    /// <summary>
    /// 数据访问类:Message
    /// </summary>
    public class MessageDAL : ListDAL<Messages>
    {
        public List<Messages> GetMessages(string keywords)
        {
            return GetModelListByKeywords(keywords, "  (Number like @keywords or Content like @keywords or Timestamp like @keywords) ");
        }

        public int AddMessage(Messages message, int IsGetId)
        {
            return Add(message, "Number,Content,Timestamp", IsGetId);
        }
    }
}
