using System;

namespace CommonDLL.CustomAttributes
{
    /// <summary>
    /// 数据库表名：BaseDAL builds its SQL against this table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public string TableName { get; }

        public TableAttribute(string tableName)
        {
            TableName = tableName;
        }
    }

    /// <summary>
    /// 主键列名：the AUTOINCREMENT key that an insert leaves out and can return.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PrimaryKeyAttribute : Attribute
    {
        public string KeyName { get; }

        public PrimaryKeyAttribute(string keyName)
        {
            KeyName = keyName;
        }
    }
}
