using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using DbUtility;

namespace DAL
{
    /// <summary>
    /// 数据访问基类 of the lists the user searches and deletes from.
    /// </summary>
    public class ListDAL<T> : BaseDAL<T> where T : new()
    {
        /// <summary>
        /// An empty or null keyword returns every row; otherwise where runs with @keywords bound to
        /// "%keywords%", a substring match.
        /// </summary>
        protected List<T> GetModelListByKeywords(string keywords, string where)
        {
            if (string.IsNullOrEmpty(keywords)) return GetModelList("", "");
            SQLiteParameter[] parameters = { new SQLiteParameter("@keywords", "%" + keywords + "%") };
            return GetModelList(where, "", parameters);
        }

        /// <summary>
        /// "yyyy-MM-dd" bounds on column, both inclusive and each skipped when null or empty.
        /// </summary>
        protected static string DateRange(string column, string startDate, string endDate, List<SQLiteParameter> parameters)
        {
            string where = "1=1";
            if (!string.IsNullOrEmpty(startDate))
            {
                where += $" and {column} >= @startDate";
                parameters.Add(new SQLiteParameter("@startDate", startDate));
            }
            if (!string.IsNullOrEmpty(endDate))
            {
                where += $" and {column} <= @endDate";
                parameters.Add(new SQLiteParameter("@endDate", endDate));
            }
            return where;
        }

        /// <summary>
        /// 删除: removes the rows with these keys and returns how many went.
        /// </summary>
        public int DeleteByIds(List<int> ids)
        {
            SQLiteParameter[] parameters = ids.Select((id, i) => new SQLiteParameter("@id" + i, id)).ToArray();
            string sql = $"DELETE FROM {TableName} WHERE {PrimaryKey} IN ({string.Join(",", parameters.Select(p => p.ParameterName))})";
            return SqlHelper.ExecuteNonQuery(sql, (int)CommandType.Text, parameters);
        }
    }
}
