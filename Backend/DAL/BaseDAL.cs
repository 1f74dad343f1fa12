using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using CommonDLL.CustomAttributes;
using DbUtility;

namespace DAL
{
    /// <summary>
    /// 数据访问基类: builds SELECT and INSERT for T from its [Table] and [PrimaryKey]; values are
    /// always parameters, and columns match properties ignoring case.
    /// </summary>
    public class BaseDAL<T> where T : new()
    {
        protected static readonly string TableName = typeof(T).GetCustomAttribute<TableAttribute>().TableName;
        protected static readonly string PrimaryKey = typeof(T).GetCustomAttribute<PrimaryKeyAttribute>().KeyName;

        private static PropertyInfo FindProperty(string column)
        {
            return typeof(T).GetProperty(column.Trim(), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        }

        /// <summary>
        /// where "" reads every row, fields "" every column.
        /// </summary>
        public List<T> GetModelList(string where, string fields)
        {
            return GetModelList(where, fields, null);
        }

        public List<T> GetModelList(string where, string fields, SQLiteParameter[] parameters)
        {
            string sql = $"SELECT {(string.IsNullOrWhiteSpace(fields) ? "*" : fields)} FROM {TableName}";
            if (!string.IsNullOrWhiteSpace(where)) sql += " WHERE " + where;
            DataTable table = SqlHelper.ExecuteDataTable(sql, (int)CommandType.Text, parameters);

            var properties = table.Columns.Cast<DataColumn>()
                .Select(c => (column: c, property: FindProperty(c.ColumnName)))
                .Where(p => p.property != null && p.property.CanWrite).ToList();
            var list = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                var model = new T();
                foreach (var (column, property) in properties)
                {
                    object value = row[column];
                    if (value == DBNull.Value) continue;
                    property.SetValue(model, Convert.ChangeType(value, property.PropertyType));
                }
                list.Add(model);
            }
            return list;
        }

        /// <summary>
        /// Inserts the listed columns from the model's properties. isGetId 1 returns the new row's
        /// id and sets it on the model's [PrimaryKey] property, anything else the rows affected.
        /// </summary>
        public int Add(T model, string fieldsCsv, int isGetId)
        {
            string[] columns = fieldsCsv.Split(',').Select(f => f.Trim()).Where(f => f.Length > 0).ToArray();
            var parameters = columns.Select((c, i) =>
                new SQLiteParameter("@p" + i, FindProperty(c)?.GetValue(model) ?? DBNull.Value)).ToArray();
            string sql = $"INSERT INTO {TableName} ({string.Join(",", columns)}) VALUES ({string.Join(",", parameters.Select(p => p.ParameterName))})";
            if (isGetId == 1)
            {
                int id = Convert.ToInt32(SqlHelper.ExecuteScalar(sql + $" RETURNING {PrimaryKey}", (int)CommandType.Text, parameters));
                FindProperty(PrimaryKey).SetValue(model, id);
                return id;
            }
            return SqlHelper.ExecuteNonQuery(sql, (int)CommandType.Text, parameters);
        }

        /// <summary>
        /// Runs the INSERT once per model in one transaction, all or none, and sets each new row's
        /// id on its model; returns the rows inserted.
        /// </summary>
        protected int BatchAdd(List<T> models, string sql, Func<T, SQLiteParameter[]> parameters)
        {
            var ids = SqlHelper.ExecuteScalarInTransaction(sql + $" RETURNING {PrimaryKey}", (int)CommandType.Text, models.Select(parameters));
            for (int i = 0; i < ids.Count; i++)
                FindProperty(PrimaryKey).SetValue(models[i], Convert.ToInt32(ids[i]));
            return ids.Count;
        }
    }
}
