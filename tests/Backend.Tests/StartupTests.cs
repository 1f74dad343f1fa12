/*
 * Tests the steps that run when a new config.ini arrives, each on files in a TempDatabase folder.
 * Two helpers talk to SQLite directly. Run executes a script and creates the file if it is absent.
 * Rows returns each result row as its columns joined by "|", so a Users row reads "1|new". The
 * DatabaseManager test changes the process's current directory and restores it in finally.
 */
using System.Data.SQLite;

namespace Backend.Tests;

/// <summary>
/// What runs when a new config.ini arrives: the config merge, the database manager and the
/// migration of an old database's rows.
/// </summary>
[Collection("database")]
public class StartupTests
{
    private static void Run(string file, string sql)
    {
        using var connection = new SQLiteConnection($"Data Source={file}");
        connection.Open();
        using var cmd = new SQLiteCommand(sql, connection);
        cmd.ExecuteNonQuery();
    }

    private static List<string> Rows(string file, string sql)
    {
        using var connection = new SQLiteConnection($"Data Source={file}");
        connection.Open();
        using var cmd = new SQLiteCommand(sql, connection);
        using var reader = cmd.ExecuteReader();
        var rows = new List<string>();
        while (reader.Read()) rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue)));
        return rows;
    }

    [Fact]
    public void DatabaseManagerOnANewDatabaseRecordsVersionZeroAndWritesTheBackup()
    {
        using var db = new TempDatabase();
        string before = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(db.Folder);
        try
        {
            new DatabaseManager();
            // Constructing a second time must not add another version row: the database and its
            // backup each end with exactly one row, "0".
            new DatabaseManager();
        }
        finally
        {
            Directory.SetCurrentDirectory(before);
        }
        Assert.Equal(new[] { "0" }, Rows(Path.Combine(db.Folder, "test1.db"), "SELECT Version FROM DbVersion"));
        Assert.Equal(new[] { "0" }, Rows(Path.Combine(db.Folder, "test1old.db"), "SELECT Version FROM DbVersion"));
    }

    [Theory]
    [InlineData(DatabaseMigrator.MigrationMode.Overwrite, "1|new")]
    [InlineData(DatabaseMigrator.MigrationMode.Append, "1|old")]
    public void MigratorCopiesRowsOfSharedTablesAndLeavesDbVersionAlone(DatabaseMigrator.MigrationMode mode, string keptRow)
    {
        using var db = new TempDatabase();
        string source = Path.Combine(db.Folder, "old.db"), target = Path.Combine(db.Folder, "new.db");
        // The source has two users, version 7 and a table the target lacks. The target shares user
        // 1 under another name and has an extra Email column with a default.
        Run(source, "CREATE TABLE Users (Id INTEGER PRIMARY KEY, Name TEXT); INSERT INTO Users VALUES (1, 'new'), (2, 'two');" +
                    "CREATE TABLE OnlyOld (Id INTEGER); CREATE TABLE DbVersion (Version INTEGER); INSERT INTO DbVersion VALUES (7);");
        Run(target, "CREATE TABLE [Users] (Id INTEGER PRIMARY KEY, Name TEXT, Email TEXT DEFAULT 'none'); INSERT INTO Users (Id, Name) VALUES (1, 'old');" +
                    "CREATE TABLE DbVersion (Version INTEGER); INSERT INTO DbVersion VALUES (0);");

        // Overwrite takes the source's user 1, while Append keeps the target's. Either way user 2
        // is added and gets Email's default, since the source has no such column. DbVersion stays
        // 0, and OnlyOld is not created.
        new DatabaseMigrator().MigrateData(source, target, mode);

        Assert.Equal(new[] { keptRow, "2|two" }, Rows(target, "SELECT Id, Name FROM Users ORDER BY Id"));
        Assert.Equal("none", Rows(target, "SELECT Email FROM Users WHERE Id = 2")[0]);
        Assert.Equal(new[] { "0" }, Rows(target, "SELECT Version FROM DbVersion"));
        Assert.Empty(Rows(target, "SELECT name FROM sqlite_master WHERE name = 'OnlyOld'"));
    }

    [Fact]
    public void ConfigMergeAddsNewSectionsAndKeysKeepsValuesAndWritesTheBackup()
    {
        using var db = new TempDatabase();
        string user = Path.Combine(db.Folder, "config.ini"), update = Path.Combine(db.Folder, "confignew.ini"), backup = Path.Combine(db.Folder, "config.bak");
        File.WriteAllText(user, "Version=1\n[SIM]\nDefaultSIM=1\n");
        // The update writes its section as [sim], yet NumberHiding lands under the user's [SIM],
        // so sections match regardless of case.
        File.WriteAllText(update, "Version=2\nChannel=beta\n[sim]\nDefaultSIM=0\nNumberHiding=1\n[Audio]\npath=C:\\rec\n");

        new IniConfigMerger().MergeConfigs(user, update, backup);

        // The backup holds the user file exactly as it was before the merge.
        Assert.Equal("Version=1\n[SIM]\nDefaultSIM=1\n", File.ReadAllText(backup));
        // Blank lines are skipped here. The user's values Version=1 and DefaultSIM=1 win over the
        // update's.
        var lines = File.ReadAllLines(user).Where(l => l.Length > 0).ToArray();
        // Keys before the first section stay before it, with no section header of their own.
        Assert.Equal(new[] { "Version=1", "Channel=beta", "[SIM]", "DefaultSIM=1", "NumberHiding=1", "[Audio]", "path=C:\\rec" }, lines);
    }
}
