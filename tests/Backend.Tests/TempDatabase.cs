using DbUtility;

namespace Backend.Tests;

/// <summary>
/// Points SqlHelper at a new temporary database for one test, never the working directory's
/// test1.db. Tests that use it share one collection, so they run one at a time.
/// </summary>
[CollectionDefinition("database")]
public class DatabaseCollection { }

public sealed class TempDatabase : IDisposable
{
    public string Folder { get; } = Directory.CreateTempSubdirectory("pcrecord").FullName;

    public TempDatabase()
    {
        SqlHelper.ConnectionString = $"Data Source={Path.Combine(Folder, "test1.db")};";
    }

    public void Dispose()
    {
        System.Data.SQLite.SQLiteConnection.ClearAllPools();
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}
