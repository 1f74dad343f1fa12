using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using Models.DModels;
using DbUtility;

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
            return Add(message, "Au_Number,Au_Content,Au_Time,Au_PhoneName", IsGetId);
        }

        /// <summary>
        /// Imported rows carry only a name and a number.
        /// </summary>
        public int BatchAddAuMessages(List<Auto_Messages> messages)
        {
            string sql = "INSERT INTO Auto_Message (Au_Number, Au_PhoneName) VALUES (@number, @name)";
            return SqlHelper.ExecuteNonQueryInTransaction(sql, (int)CommandType.Text, messages.Select(m => new[] {
                new SQLiteParameter("@number", m.Au_Number), new SQLiteParameter("@name", m.Au_PhoneName) }));
        }
    }
}
