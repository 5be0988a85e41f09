/*
 * Concrete worker on a SQLite file that records what the base class passes to its synchronous
 * hooks, and exposes the protected Query, QueryAsync and Execute calls to tests. Its open-failure
 * hook never calls ResetConnectionState, so a failed open gets no retry and the cool-down then
 * refuses calls for 60 seconds. The async failure hooks and both compaction methods throw
 * NotSupportedException.
 */
using System.Data;
using System.Data.Common;
using Dapper;
using GallaTor.Data.Common;
using GallaTor.Monitoring;
using Microsoft.Data.Sqlite;

namespace GallaTor.Data.Oracle.Tests;

// Worker de test : les règles de DapperDBWorker sur une vraie base SQLite, faute de serveur Oracle.
public sealed class SqliteWorker: DapperDBWorker {
    /// <summary>
    /// The Oracle string only carries the file path. Oracle and 'main' are the type and schema
    /// named in the availability message, and 60 is the cool-down in seconds.
    /// </summary>
    public SqliteWorker(string path, IServiceProvider serviceProvider): base(DatabaseType.Oracle, OracleConnectionString.Parse("Data Source=" + path), serviceProvider, 60, "main") {
    }

    public List<Exception> ValidationFailures {
        get;
    } = new();

    public List<int> OpenFailures {
        get;
    } = new();

    public IEnumerable<T> Select<T>(string sql) {
        return Query<T>(sql);
    }

    public Task<IEnumerable<T>> SelectAsync<T>(string sql) {
        return QueryAsync<T>(sql);
    }

    public int Run(string sql) {
        return Execute(sql);
    }

    protected override IDbConnection CreateDbConnection(string cnxString) {
        // Checked before any open, so calls during the cool-down throw InvalidOperationException
        // without reaching the retry loop.
        CheckDBAvailability();
        // Keeps only the first segment, Data Source=path, dropping the User Id and Password parts
        // that the parsed string appends.
        return new SqliteConnection(cnxString.Split(';')[0]);
    }

    protected override Task<IDbConnection> CreateDbConnectionAsync(string cnxString, CancellationToken cancellationToken = default) {
        return Task.FromResult(CreateDbConnection(cnxString));
    }

    protected override DbCommand CreateDbCommand(IDbConnection dbCnx, CommandDefinition command) {
        var dbCmd = ((SqliteConnection)dbCnx).CreateCommand();
        // Only the SQL text is copied; parameters and timeout are ignored, so the tests use
        // literal SQL.
        dbCmd.CommandText = command.CommandText;
        return dbCmd;
    }

    protected override void OnConnectionValidationFailed(IDbConnection dbCnx, Exception exception) {
        ValidationFailures.Add(exception);
    }

    protected override Task OnConnectionValidationFailedAsync(IDbConnection dbCnx, Exception exception, CancellationToken cancellationToken) {
        // Because this throws, a failing async statement would surface as NotSupportedException
        // instead of the database error.
        throw new NotSupportedException();
    }

    protected override void OnConnectionOpenFailed(IDbConnection dbCnx, Exception exception, int attempt, int maxAttempts) {
        OpenFailures.Add(attempt);
    }

    protected override Task OnConnectionOpenFailedAsync(IDbConnection dbCnx, Exception exception, int attempt, int maxAttempts, CancellationToken cancellationToken) {
        throw new NotSupportedException();
    }

    protected override bool InternalCompactDatabase(DatabaseShrinkMode shrinkMode, int shrinkTimeOut, TickProgress progress) {
        throw new NotSupportedException();
    }

    protected override Task<bool> InternalCompactDatabaseAsync(DatabaseShrinkMode shrinkMode, int shrinkTimeOut, TickProgress progress, CancellationToken cancellationToken = default) {
        throw new NotSupportedException();
    }
}
