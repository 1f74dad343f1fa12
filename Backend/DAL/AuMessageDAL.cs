/*
 * Reads and writes the Auto_Message list. It searches number, name and content for a keyword,
 * inserts one row with four columns, and inserts an imported batch in one transaction.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using Models.DModels;

namespace DAL
{
    /// <summary>
    /// 数据访问类:Auto_Message
    /// </summary>
    public class AuMessageDAL : ListDAL<Auto_Messages>
    {
        public List<Auto_Messages> GetAuMessages(string keywords)
        {
            return GetModelListByKeywords(keywords, "  (Au_Number like @keywords or Au_PhoneName like @keywords or Au_Content like @keywords) ");
        }

        public int AddAuMessage(Auto_Messages message, int IsGetId)
        {
            // The key column is left out, so the database assigns it; IsGetId 1 returns it and
            // sets it on the model.
            return Add(message, "Au_Number,Au_Content,Au_Time,Au_PhoneName", IsGetId);
        }

        /// <summary>
        /// Imported rows carry only a name and a number; each model gets its new id.
        /// </summary>
        public int BatchAddAuMessages(List<Auto_Messages> messages)
        {
            // The table is Auto_Message, singular, while the model is Auto_Messages; Au_Content
            // and Au_Time take their defaults.
            string sql = "INSERT INTO Auto_Message (Au_Number, Au_PhoneName) VALUES (@number, @name)";
            return BatchAdd(messages, sql, m => new[] {
                new SQLiteParameter("@number", m.Au_Number), new SQLiteParameter("@name", m.Au_PhoneName) });
        }
    }
}
