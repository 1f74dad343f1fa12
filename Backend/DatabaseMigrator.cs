/*
 * Copies rows from one SQLite database file into another whose schema may differ, matching tables
 * and columns by name. It first reads both schemas on short-lived connections to build a
 * TableMapping for each shared table. Then, in a single transaction on the target, it stages each
 * table's source rows in a temporary copy of the target table and moves them into the real table
 * with INSERT OR REPLACE or INSERT OR IGNORE. Foreign-key enforcement is off for the run and
 * turned back on afterwards; any failure rolls back every table and is rethrown wrapped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text.RegularExpressions;

public class DatabaseMigrator
    {
        #region 主流程
        /// <summary>
        /// 执行数据迁移
        /// </summary>
        /// <param name="sourceDbPath">源数据库路径</param>
        /// <param name="targetDbPath">目标数据库路径</param>
        /// <param name="mode">迁移模式（默认覆盖）</param>
        public void MigrateData(string sourceDbPath, string targetDbPath, MigrationMode mode = MigrationMode.Overwrite)
        {
            // 1. 分析架构映射
            var schemaMap = AnalyzeSchemaMappings(sourceDbPath, targetDbPath);

            // 2. 打开目标数据库连接
            using (var targetConn = new SQLiteConnection($"Data Source={targetDbPath}"))
            {
                targetConn.Open();

                // 3. 禁用外键约束
                ExecuteNonQuery(targetConn, "PRAGMA foreign_keys = OFF");

                // 4. 迁移核心逻辑
                using (var sourceConn = new SQLiteConnection($"Data Source={sourceDbPath}"))
                {
                    sourceConn.Open();

                    // One transaction spans all tables, so a failure in any table also discards
                    // rows already written to earlier tables.
                    using (var transaction = targetConn.BeginTransaction())
                    {
                        try
                        {
                            // 5. 按依赖顺序处理表
                            foreach (var tableMap in schemaMap.OrderBy(m => m.DependencyLevel))
                            {
                                // DependencyLevel is always 0 from AnalyzeSchemaMappings, and
                                // OrderBy is stable, so tables are processed in the order
                                // GetTableNames returned the source tables.
                                MigrateTableData(sourceConn, targetConn, tableMap, mode);
                            }

                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            transaction.Rollback();
                            throw new InvalidOperationException("数据库迁移失败", ex);
                        }
                        finally
                        {
                            // 6. 恢复外键约束
                            ExecuteNonQuery(targetConn, "PRAGMA foreign_keys = ON");
                        }
                    }
                }
            }
        }
        #endregion

        #region 架构分析
        /// <summary>
        /// 分析两个数据库的架构差异
        /// </summary>
        private List<TableMapping> AnalyzeSchemaMappings(string sourceDb, string targetDb)
        {
            // Tables present in only one database are ignored; DbVersion and SQLite's internal
            // tables are already excluded by GetTableNames.
            var mappings = new List<TableMapping>();

            // 获取表名列表
            var sourceTables = GetTableNames(sourceDb);
            var targetTables = GetTableNames(targetDb);

            // 遍历所有共同表
            foreach (var table in sourceTables)
            {
                // List.Contains compares case-sensitively, so Users and users count as different
                // tables, while columns are later matched ignoring case.
                if (targetTables.Contains(table))
                {
                    var sourceColumns = GetTableColumns(sourceDb, table);
                    var targetColumns = GetTableColumns(targetDb, table);

                    var columnMappings = CreateColumnMappings(sourceColumns, targetColumns);
                    // A table gets no mapping, and is skipped entirely, when none of its target
                    // columns has a source column, a NULL allowance or a default.
                    if (columnMappings.Any()) // 至少有一个有效列
                    {
                        mappings.Add(new TableMapping
                        {
                            SourceTableName = table,
                            TargetTableName = table,
                            ColumnMappings = columnMappings,
                            DependencyLevel = 0
                        });
                    }
                }
            }

            return mappings;
        }

        private List<string> GetTableNames(string dbPath)
        {
            var tables = new List<string>();
            // Each call opens its own connection, so reading the schema never touches the
            // connections used for the migration.
            using (var conn = new SQLiteConnection($"Data Source={dbPath}"))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(
                    "SELECT name FROM sqlite_master WHERE type='table' " +
                    "AND name NOT LIKE 'sqlite_%' AND name != 'DbVersion'",
                    conn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            tables.Add(reader.GetString(0));
                        }
                    }
                }
            }
            return tables;
        }

        private List<ColumnInfo> GetTableColumns(string dbPath, string tableName)
        {
            var columns = new List<ColumnInfo>();
            using (var conn = new SQLiteConnection($"Data Source={dbPath}"))
            {
                conn.Open();
                using (var cmd = new SQLiteCommand(
                    $"PRAGMA table_info({EscapeSqlName(tableName)})", conn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // notnull 0 means NULL is allowed; dflt_value holds the default as SQL
                            // text, such as 'Light' with its quotes or 0, or NULL when there is no
                            // default.
                            columns.Add(new ColumnInfo
                            {
                                Name = reader.GetString(reader.GetOrdinal("name")),
                                Type = reader.GetString(reader.GetOrdinal("type")),
                                IsNullable = reader.GetInt32(reader.GetOrdinal("notnull")) == 0,
                                DefaultValue = reader.IsDBNull(reader.GetOrdinal("dflt_value"))
                                    ? null
                                    : reader.GetValue(reader.GetOrdinal("dflt_value"))
                            });
                        }
                    }
                }
            }
            return columns;
        }

        private List<ColumnMapping> CreateColumnMappings(
            List<ColumnInfo> sourceColumns,
            List<ColumnInfo> targetColumns)
        {
            var mappings = new List<ColumnMapping>();

            // 基于目标列创建映射（确保所有目标列都被覆盖）
            foreach (var targetCol in targetColumns)
            {
                // Target columns drive the result, so source-only columns are dropped; names
                // compare ignoring case, so a source column email maps to a target column Email.
                var sourceCol = sourceColumns.FirstOrDefault(
                    c => c.Name.Equals(targetCol.Name, StringComparison.OrdinalIgnoreCase));

                // A target column with no source match is kept only if it allows NULL or has a
                // default; a NOT NULL column without a default is left out of both insert column
                // lists.
                if (sourceCol != null)
                {
                    mappings.Add(new ColumnMapping
                    {
                        SourceColumn = sourceCol.Name,
                        TargetColumn = targetCol.Name,
                        TargetType = targetCol.Type,
                        IsNullable = targetCol.IsNullable,
                        DefaultValue = targetCol.DefaultValue
                    });
                }
                else if (targetCol.IsNullable || targetCol.DefaultValue != null)
                {
                    // 处理新列（使用默认值或NULL）
                    mappings.Add(new ColumnMapping
                    {
                        SourceColumn = null, // 标记为需要默认值
                        TargetColumn = targetCol.Name,
                        TargetType = targetCol.Type,
                        IsNullable = targetCol.IsNullable,
                        DefaultValue = targetCol.DefaultValue
                    });
                }
            }

            return mappings;
        }
        #endregion

        #region 数据迁移
        private void MigrateTableData(
            SQLiteConnection sourceConn,
            SQLiteConnection targetConn,
            TableMapping tableMap,
            MigrationMode mode)
        {
            var tempTableName = $"temp_{tableMap.SourceTableName}";

            // 阶段1：创建临时表
            CreateTemporaryTable(targetConn, tableMap);

            // The staging table is dropped in finally even when the import or the merge throws,
            // and the exception still reaches the rollback in MigrateData.
            try
            {
                // 阶段2：导入数据到临时表
                ImportDataToTempTable(sourceConn, targetConn, tableMap);

                // 阶段3：数据迁移
                MigrateFromTempTable(targetConn, tableMap, mode);
            }
            finally
            {
                // 阶段4：清理临时表
                DropTemporaryTable(targetConn, tableMap);
            }
        }

        /// <summary>
        /// The staging table copies the target's own CREATE statement, so it has the target's
        /// column types and constraints; rows that break them fail during import. For example,
        /// CREATE TABLE Users ( or CREATE TABLE [Users] ( becomes CREATE TEMPORARY TABLE
        /// "temp_Users" (; SQLite keeps no IF NOT EXISTS in that text. Temporary tables are
        /// visible only on this connection.
        /// </summary>
        private void CreateTemporaryTable(SQLiteConnection targetConn, TableMapping tableMap)
        {
            // SourceTableName also serves as the target table name here, which holds because
            // AnalyzeSchemaMappings pairs only tables with the same name.
            var tempTableName = $"temp_{tableMap.SourceTableName}";

            // 获取目标表的创建语句
            var createTableSql = GetCreateTableSql(targetConn, tableMap.SourceTableName);

            // 将表名替换为临时表名
            var modifiedSql = Regex.Replace(
                    createTableSql,
                    $"CREATE TABLE\\s+[\"'`\\[]?{Regex.Escape(tableMap.SourceTableName)}[\"'`\\]]?",
                    $"CREATE TEMPORARY TABLE {EscapeSqlName(tempTableName)}",
                    RegexOptions.IgnoreCase
                );

            ExecuteNonQuery(targetConn, modifiedSql);
        }

        private string GetCreateTableSql(SQLiteConnection conn, string tableName)
        {
            using (var cmd = new SQLiteCommand(
                "SELECT sql FROM sqlite_master WHERE type='table' AND name=@TableName", conn))
            {
                cmd.Parameters.AddWithValue("@TableName", tableName);
                // Returns an empty string when the table is missing from sqlite_master.
                return cmd.ExecuteScalar()?.ToString() ?? string.Empty;
            }
        }

        private void ImportDataToTempTable(
            SQLiteConnection sourceConn,
            SQLiteConnection targetConn,
            TableMapping tableMap)
        {
            // Both column lists filter the same mappings in the same order, so SELECT position i
            // feeds placeholder i and target column i; with mappings Id, Name and a new Theme, the
            // insert becomes INSERT INTO "temp_Users" ("Id", "Name") VALUES (?, ?).
            var tempTableName = $"temp_{tableMap.SourceTableName}";

            // 构建列映射查询
            var sourceColumns = tableMap.ColumnMappings
                .Where(m => m.SourceColumn != null)
                .Select(m => EscapeSqlName(m.SourceColumn))
                .ToList();

            // 构建目标列列表（与ColumnMappings顺序一致）
            var targetColumns = tableMap.ColumnMappings
                .Where(m => m.SourceColumn != null)
                .Select(m => EscapeSqlName(m.TargetColumn))
                .ToList();

            // 跳过无效映射
            if (sourceColumns.Count == 0)
                return;

            // 构建SQL（确保列名和顺序严格对应）
            var selectQuery = $"SELECT {string.Join(", ", sourceColumns)} FROM {EscapeSqlName(tableMap.SourceTableName)}";

            // 使用参数化插入
            using (var insertCmd = new SQLiteCommand(targetConn))
            {
                // 首先构建完整的INSERT语句
                insertCmd.CommandText = $"INSERT INTO {EscapeSqlName(tempTableName)} ({string.Join(", ", targetColumns)}) VALUES ({string.Join(", ", sourceColumns.Select(_ => "?"))})";

                // 然后添加参数
                for (int i = 0; i < sourceColumns.Count; i++)
                {
                    // Positional ? placeholders take unnamed parameters, bound by index.
                    insertCmd.Parameters.Add(new SQLiteParameter());
                }

                // 读取并插入数据
                using (var selectCmd = new SQLiteCommand(selectQuery, sourceConn))
                using (var reader = selectCmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        for (int i = 0; i < sourceColumns.Count; i++)
                        {
                            // Values pass through as the reader returns them; the same command is
                            // reused for every row, and only the parameter values change.
                            insertCmd.Parameters[i].Value = reader.IsDBNull(i) ? DBNull.Value : reader.GetValue(i);
                        }
                        // There is one insert per source row, all inside the transaction
                        // MigrateData opened on this connection.
                        insertCmd.ExecuteNonQuery();
                    }
                }
            }
        }

        private void MigrateFromTempTable(
            SQLiteConnection targetConn,
            TableMapping tableMap,
            MigrationMode mode)
        {
            var tempTableName = $"temp_{tableMap.SourceTableName}";

            // 构建列映射
            var insertColumns = string.Join(", ", tableMap.ColumnMappings
                .Select(m => EscapeSqlName(m.TargetColumn)));

            // Each mapping gives one select item: the source column name, which resolves in the
            // temp table because identifiers match ignoring case; otherwise the default's SQL text
            // or NULL. Id, Name and a new Theme DEFAULT 'Light' give "Id", "Name", 'Light'.
            var selectColumns = string.Join(", ", tableMap.ColumnMappings
                .Select(m =>
                {
                    if (m.SourceColumn != null)
                    {
                        return EscapeSqlName(m.SourceColumn);
                    }
                    else if (m.DefaultValue != null)
                    {
                        // dflt_value is already an SQL expression ('none', 0), so it is used as written.
                        return m.DefaultValue.ToString();
                    }
                    return "NULL";
                }));

            string sql;
            // Overwrite makes a staged row replace any target row it collides with on a primary or
            // unique key; Append keeps the existing target row and skips the staged one.
            if (mode == MigrationMode.Overwrite)
            {
                sql = $@"
                INSERT OR REPLACE INTO {EscapeSqlName(tableMap.TargetTableName)} ({insertColumns})
                SELECT {selectColumns} FROM {EscapeSqlName(tempTableName)}";
            }
            else // 追加模式
            {
                sql = $@"
                INSERT OR IGNORE INTO {EscapeSqlName(tableMap.TargetTableName)} ({insertColumns})
                SELECT {selectColumns} FROM {EscapeSqlName(tempTableName)}";
            }

            ExecuteNonQuery(targetConn, sql);
        }

        private void DropTemporaryTable(SQLiteConnection targetConn, TableMapping tableMap)
        {
            var tempTableName = $"temp_{tableMap.SourceTableName}";
            // An unqualified name is looked up in the temp schema first, so this drops the staging
            // table even if the main schema has a table with the same name.
            ExecuteNonQuery(targetConn, $"DROP TABLE IF EXISTS {EscapeSqlName(tempTableName)}");
        }
        #endregion

        #region 辅助方法
        /// <summary>
        /// 执行非查询SQL语句
        /// </summary>
        private void ExecuteNonQuery(SQLiteConnection conn, string sql)
        {
            using (var cmd = new SQLiteCommand(sql, conn))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 转义SQL标识符（防止保留字和特殊字符问题）
        /// </summary>
        private string EscapeSqlName(string name)
        {
            // SQLite使用双引号转义标识符
            return $"\"{name.Replace("\"", "\"\"")}\"";
        }
        #endregion

        #region 子类定义
        public enum MigrationMode { Overwrite, Append }
        #endregion

        #region 数据结构
        private class TableMapping
        {
            public string SourceTableName { get; set; }
            public string TargetTableName { get; set; }
            public List<ColumnMapping> ColumnMappings { get; set; }
            /// <summary>
            /// Always 0 as built by AnalyzeSchemaMappings; MigrateData sorts by it.
            /// </summary>
            public int DependencyLevel { get; set; }
        }

        private class ColumnMapping
        {
            /// <summary>
            /// Null marks a target column with no source counterpart, which is filled from
            /// DefaultValue or with NULL.
            /// </summary>
            public string SourceColumn { get; set; }
            public string TargetColumn { get; set; }
            public string TargetType { get; set; }
            public bool IsNullable { get; set; }
            public object DefaultValue { get; set; }
        }
        private class ColumnInfo
        {
            public string Name { get; set; }
            public string Type { get; set; }
            public bool IsNullable { get; set; }
            public object DefaultValue { get; set; }
        }
        #endregion
    }
