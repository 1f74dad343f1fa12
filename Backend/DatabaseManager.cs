/*
 * Opens the SQLite file test1.db on construction, makes sure a DbVersion table exists, copies the
 * database to a backup file and then applies numbered upgrade steps up to the CurrentVersion
 * constant. Each step runs in its own transaction together with inserting its version row, so the
 * highest Version in DbVersion records how far the schema has been upgraded. With CurrentVersion
 * at 0 no step runs, and the UpgradeToVersion1 to 3 methods are reached only when that constant is
 * raised.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Security.Cryptography;
using System.Windows;

public class DatabaseManager
{
    private readonly string _connectionString;
    /// <summary>
    /// Steps 1 through this number are applied in order, and each one needs a case in
    /// InvokeUpgradeMethod, or its version row is recorded without any schema change.
    /// </summary>
    private const int CurrentVersion = 0; // 当前目标版本号
    private const string BackupFileName = "test1old.db";
    private string databasePath = "test1.db";

    public DatabaseManager()
    {
        _connectionString = $"Data Source={databasePath};";
        
        using (var connection = new SQLiteConnection(_connectionString))
        {
            connection.Open();
            // Runs before the backup and the upgrade so that GetCurrentDbVersion always has a
            // table to read.
            EnsureVersionTableExists(connection);

            // Runs after the version table exists but before any upgrade, so the copy holds the
            // pre-upgrade schema; a failure is only logged and startup continues.
            BackupDatabase();

            UpgradeDatabaseIfNeeded(connection);
        }
    }

    private void EnsureVersionTableExists(SQLiteConnection connection)
    {
        bool tableExists = CheckTableExists(connection, "DbVersion");

        if (!tableExists)
        {
            // A new table starts with one version-0 row, so the MAX query in GetCurrentDbVersion
            // returns 0 rather than NULL.
            ExecuteNonQuery(connection, @"
                CREATE TABLE DbVersion (
                    Id INTEGER PRIMARY KEY,
                    Version INTEGER NOT NULL,
                    UpdateTime TEXT NOT NULL
                )");

            // 初始化为版本0
            ExecuteNonQuery(connection, @"
                INSERT INTO DbVersion (Version, UpdateTime) 
                VALUES (0, datetime('now'))");

            Logger.Warning("已创建数据库版本表");
        }
    }

    /// <summary>
    /// 数据库备份功能
    /// </summary>
    private void BackupDatabase()
    {
        try
        {
            // 创建备份连接
            using (var sourceConnection = new SQLiteConnection(_connectionString))
            using (var backupConnection = new SQLiteConnection($"Data Source={BackupFileName};"))
            {
                // The source is opened on a second connection while the constructor's connection
                // stays open; the SQLite backup API replaces the backup file's contents with the
                // whole database.
                sourceConnection.Open();
                backupConnection.Open();

                // 使用SQLite的备份API
                sourceConnection.BackupDatabase(
                    backupConnection,
                    "main",      // 源数据库
                    "main",      // 目标数据库
                    -1,         // 复制所有页面
                    null,       // 无进度回调
                    0);         // 执行频率
            }

            Logger.Warning($"已备份数据库到: {BackupFileName}");
        }
        catch (Exception ex)
        {
            Logger.Error($"数据库备份失败 {ex.Message}");
        }
    }

    private void UpgradeDatabaseIfNeeded(SQLiteConnection connection)
    {
        int currentVersion = GetCurrentDbVersion(connection);

        Logger.Warning($"当前数据库版本: {currentVersion},要升级的版本: {CurrentVersion}");

        // 执行需要进行的升级
        if (currentVersion < CurrentVersion)
        {
            // With a stored version of 1 and CurrentVersion 3, steps 2 and then 3 run; a stored
            // version at or above the target runs nothing.
            for (int version = currentVersion + 1; version <= CurrentVersion; version++)
            {
                // A failed step is rolled back and logged, and the loop still goes on to the next
                // version.
                UpgradeToVersion(connection, version);
            }
        }
    }

    private int GetCurrentDbVersion(SQLiteConnection connection)
    {
        using (var cmd = new SQLiteCommand("SELECT MAX(Version) FROM DbVersion", connection))
        {
            // Every upgrade appends a row rather than updating one, so MAX gives the latest
            // version reached.
            return Convert.ToInt32(cmd.ExecuteScalar());
        }
    }

    private void UpgradeToVersion(SQLiteConnection connection, int targetVersion)
    {
        using (var transaction = connection.BeginTransaction())
        {
            try
            {
                // 执行版本升级操作
                InvokeUpgradeMethod(connection, targetVersion);

                // 更新版本记录
                ExecuteNonQuery(connection, @"
                INSERT INTO DbVersion (Version, UpdateTime) 
                VALUES (@Version, datetime('now'))",
                        new SQLiteParameter("@Version", targetVersion));

                // The commit covers both the schema change and the version row, so a step either
                // lands completely or leaves the recorded version unchanged.
                transaction.Commit();
                Logger.Warning($"成功升级到版本 {targetVersion}");
            }
            catch (Exception ex)
            {
                transaction.Rollback();
                Logger.Error($"升级到版本 {targetVersion} 失败: {ex.Message}");
            }
        }
    }

    // 版本升级逻辑分发
    private void InvokeUpgradeMethod(SQLiteConnection connection, int version)
    {
        // Version numbers with no case fall through without doing anything.
        switch (version)
        {
            case 1:
                UpgradeToVersion1(connection);
                break;
            case 2:
                UpgradeToVersion2(connection);
                break;
            case 3:
                UpgradeToVersion3(connection);
                break;
        }
    }

    // 示例版本升级方法
    private void UpgradeToVersion1(SQLiteConnection connection)
    {
        ExecuteNonQuery(connection, @"
        CREATE TABLE Users (
            Id INTEGER PRIMARY KEY,
            Name TEXT NOT NULL
        )");
    }

    private void UpgradeToVersion2(SQLiteConnection connection)
    {
        ExecuteNonQuery(connection, @"
        CREATE TABLE Orders (
            Id INTEGER PRIMARY KEY,
            UserId INTEGER NOT NULL,
            OrderDate TEXT NOT NULL,
            FOREIGN KEY (UserId) REFERENCES Users(Id)
        )");

        ExecuteNonQuery(connection, "CREATE INDEX idx_orders_user ON Orders(UserId)");
    }

    /// <summary>
    /// Alters the Users table created in step 1, so it depends on that step having run first.
    /// </summary>
    private void UpgradeToVersion3(SQLiteConnection connection)
    {
        // 示例：添加新列
        ExecuteNonQuery(connection, "ALTER TABLE Users ADD COLUMN Email TEXT");

        // 填充旧数据
        ExecuteNonQuery(connection, "UPDATE Users SET Email = 'default@example.com' WHERE Email IS NULL");

        // 创建新表
        ExecuteNonQuery(connection, @"
        CREATE TABLE UserSettings (
            UserId INTEGER PRIMARY KEY,
            Theme TEXT DEFAULT 'Light',
            FOREIGN KEY (UserId) REFERENCES Users(Id)
        )"); 
    }

    // 辅助方法
    private bool CheckTableExists(SQLiteConnection connection, string tableName)
    {

        using (var cmd = new SQLiteCommand(
            "SELECT COUNT(*) FROM sqlite_master WHERE type='table' AND name=@TableName",
            connection))
        {
            cmd.Parameters.AddWithValue("@TableName", tableName);
            // Counts sqlite_master rows of type table with exactly this name, bound as a
            // parameter.
            return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
        }
    }

    private void ExecuteNonQuery(SQLiteConnection connection, string sql, params SQLiteParameter[] parameters)
    {
        using (var cmd = new SQLiteCommand(sql, connection))
        {
            // When no parameters are passed, params yields an empty array and AddRange adds
            // nothing.
            cmd.Parameters.AddRange(parameters);
            cmd.ExecuteNonQuery();
        }
    }
}
