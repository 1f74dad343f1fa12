/*
 * Reads and writes the Auto_Call list through BaseDAL and ListDAL. It searches by keyword, inserts
 * single rows or an imported batch, and updates either notes with status or number, name and
 * notes. Every value is bound as a parameter, and each update returns the rows changed, which is 0
 * when no row has the given Au_Callid.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using Models.DModels;
using DbUtility;

namespace DAL
{
    /// <summary>
    /// 数据访问类:Auto_Call
    /// </summary>
    public class AuCallDAL : ListDAL<Auto_Call>
    {
        public List<Auto_Call> GetAuCalls(string keywords)
        {
            // This clause runs only for a non-empty keyword; Au_Status is searched too, so a
            // status word finds every call in that state.
            return GetModelListByKeywords(keywords, "  (Au_Number like @keywords or Au_PhoneName like @keywords or Au_Notes like @keywords or Au_Status like @keywords) ");
        }

        public int AddAuCall(Auto_Call call, int IsGetId)
        {
            // The key column is not listed, so the database assigns it; IsGetId 1 returns that key
            // and writes it onto the model.
            return Add(call, "Au_Number,Au_Notes,Au_Status,Au_Time,Au_Talktime,Au_Sound,Au_PhoneName", IsGetId);
        }

        /// <summary>
        /// Imported rows carry only a name and a number; each model gets its new id.
        /// </summary>
        public int BatchAddAuCalls(List<Auto_Call> calls)
        {
            // Only two columns are set, so every other column takes its table default; BatchAdd
            // appends the RETURNING clause itself.
            string sql = "INSERT INTO Auto_Call (Au_Number, Au_PhoneName) VALUES (@number, @name)";
            return BatchAdd(calls, sql, c => new[] {
                new SQLiteParameter("@number", c.Au_Number), new SQLiteParameter("@name", c.Au_PhoneName) });
        }

        /// <summary>
        /// The notes come from the argument, not from call.Au_Notes; the model only supplies the
        /// status and the row id.
        /// </summary>
        public int UpdateAuCallNotes(Auto_Call call, string notes)
        {
            SQLiteParameter[] parameters = {
            new SQLiteParameter("@notes", notes),
            new SQLiteParameter("@status", call.Au_Status),
            new SQLiteParameter("@id", call.Au_Callid)
            };
            string sql = "UPDATE Auto_Call SET Au_Notes = @notes, Au_Status = @status WHERE Au_Callid = @id";
            return SqlHelper.ExecuteNonQuery(sql, (int)CommandType.Text, parameters);
        }

        /// <summary>
        /// Au_Status and the time and sound columns are left as stored.
        /// </summary>
        public int UpdateAuCallInfo(Auto_Call call)
        {
            SQLiteParameter[] parameters = {
            new SQLiteParameter("@number", call.Au_Number),
            new SQLiteParameter("@name", call.Au_PhoneName),
            new SQLiteParameter("@notes", call.Au_Notes),
            new SQLiteParameter("@id", call.Au_Callid)
            };
            string sql = "UPDATE Auto_Call SET Au_Number = @number, Au_PhoneName = @name, Au_Notes = @notes WHERE Au_Callid = @id";
            return SqlHelper.ExecuteNonQuery(sql, (int)CommandType.Text, parameters);
        }
    }
}
