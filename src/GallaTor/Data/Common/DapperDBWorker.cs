/*
 * Base for workers that run Dapper-mapped SQL over connections and commands built by subclasses.
 * Each Query or Execute call, sync or async, opens a fresh connection, builds a command, runs it
 * and disposes both. A DbException raised by the command goes to the validation hook and is then
 * rethrown. A failed open records its time, and a further attempt, up to three in all, is made
 * only if the open-failure hook clears that time through ResetConnectionState.
 * CheckDBAvailability, which subclasses may call, turns the recorded time into a cool-down of
 * DefaultTimeOut seconds.
 */
using System.Data;
using System.Data.Common;
using Dapper;
using GallaTor.Monitoring;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace GallaTor.Data.Common;

public abstract class DapperDBWorker {
    /// <summary>
    /// Also handed to the open-failure hooks, so they can report an attempt as n/3.
    /// </summary>
    private const int MaxAttempts = 3;
    private readonly DatabaseType databaseType;
    private readonly DbConnectionString cnx;
    private readonly ILogger logger;
    /// <summary>
    /// UTC time of the latest failed open; null after a successful open or a reset. The retry
    /// decision and the cool-down both read it.
    /// </summary>
    private DateTime? lastOpenFailure;

    protected DapperDBWorker(DatabaseType databaseType, DbConnectionString cnx, IServiceProvider serviceProvider, int defaultTimeOut, string schema) {
        ArgumentNullException.ThrowIfNull(cnx, nameof(cnx));
        this.databaseType = databaseType;
        this.cnx = cnx;
        // The category is the runtime type, so entries are attributed to the concrete subclass.
        logger = serviceProvider.GetRequiredService<ILoggerFactory>().CreateLogger(GetType());
        DefaultTimeOut = defaultTimeOut;
        DatabaseName = schema;
    }

    public string DatabaseName {
        get;
    }

    public int DefaultTimeOut {
        get;
    }

    public bool CompactDatabase(DatabaseShrinkMode shrinkMode, int shrinkTimeOut, TickProgress progress) {
        return InternalCompactDatabase(shrinkMode, shrinkTimeOut, progress);
    }

    public Task<bool> CompactDatabaseAsync(DatabaseShrinkMode shrinkMode, int shrinkTimeOut, TickProgress progress, CancellationToken cancellationToken = default) {
        return InternalCompactDatabaseAsync(shrinkMode, shrinkTimeOut, progress, cancellationToken);
    }

    protected IEnumerable<T> Query<T>(string sql, object param = null) {
        return Run(sql, param, dbCmd => {
            // ToList reads every row before the reader, command and connection are disposed; a
            // lazy sequence would be enumerated only after they were closed.
            using var reader = dbCmd.ExecuteReader();
            return reader.Parse<T>().ToList();
        });
    }

    protected int Execute(string sql, object param = null) {
        return Run(sql, param, dbCmd => dbCmd.ExecuteNonQuery());
    }

    protected Task<IEnumerable<T>> QueryAsync<T>(string sql, object param = null, CancellationToken cancellationToken = default) {
        // The explicit type argument is needed: inferred from the lambda, TResult would be List<T>
        // and the task would not convert to Task<IEnumerable<T>>.
        return RunAsync<IEnumerable<T>>(sql, param, cancellationToken, async dbCmd => {
            using var reader = await dbCmd.ExecuteReaderAsync(cancellationToken);
            return reader.Parse<T>().ToList();
        });
    }

    protected Task<int> ExecuteAsync(string sql, object param = null, CancellationToken cancellationToken = default) {
        return RunAsync(sql, param, cancellationToken, dbCmd => dbCmd.ExecuteNonQueryAsync(cancellationToken));
    }

    protected void CheckDBAvailability() {
        // With DefaultTimeOut 60, a failed open at 10:00:00 makes calls throw until 10:01:00; with
        // no recorded failure nothing is checked.
        if (lastOpenFailure is DateTime failure && DateTime.UtcNow - failure < TimeSpan.FromSeconds(DefaultTimeOut)) {
            throw new InvalidOperationException($"La base de données {databaseType} '{DatabaseName}' est indisponible depuis {failure.ToLocalTime():T} : nouvel essai possible après {DefaultTimeOut} secondes.");
        }
    }

    protected Task CheckDBAvailabilityAsync(CancellationToken cancellationToken) {
        cancellationToken.ThrowIfCancellationRequested();
        CheckDBAvailability();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Called from an open-failure hook, this is what permits another attempt; it also lifts the
    /// cool-down at once.
    /// </summary>
    protected void ResetConnectionState() {
        lastOpenFailure = null;
    }

    protected void LogWarning(string message) {
        logger.LogWarning("{Message}", message);
    }

    protected abstract IDbConnection CreateDbConnection(string cnxString);

    protected abstract Task<IDbConnection> CreateDbConnectionAsync(string cnxString, CancellationToken cancellationToken = default);

    [CLSCompliant(false)]
    protected abstract DbCommand CreateDbCommand(IDbConnection dbCnx, CommandDefinition command);

    /// <summary>
    /// Receives the connection, still open, when a command throws a DbException; the original
    /// exception is rethrown afterwards unless the hook throws its own.
    /// </summary>
    protected abstract void OnConnectionValidationFailed(IDbConnection dbCnx, Exception exception);

    protected abstract Task OnConnectionValidationFailedAsync(IDbConnection dbCnx, Exception exception, CancellationToken cancellationToken);

    /// <summary>
    /// Runs after every failed open with the failure time already set; calling ResetConnectionState
    /// here is the only way to get a further attempt.
    /// </summary>
    protected abstract void OnConnectionOpenFailed(IDbConnection dbCnx, Exception exception, int attempt, int maxAttempts);

    protected abstract Task OnConnectionOpenFailedAsync(IDbConnection dbCnx, Exception exception, int attempt, int maxAttempts, CancellationToken cancellationToken);

    protected abstract bool InternalCompactDatabase(DatabaseShrinkMode shrinkMode, int shrinkTimeOut, TickProgress progress);

    protected abstract Task<bool> InternalCompactDatabaseAsync(DatabaseShrinkMode shrinkMode, int shrinkTimeOut, TickProgress progress, CancellationToken cancellationToken = default);

    private TResult Run<TResult>(string sql, object param, Func<DbCommand, TResult> run) {
        using var dbCnx = OpenConnection();
        using var dbCmd = CreateDbCommand(dbCnx, new CommandDefinition(sql, param));

        try {
            return run(dbCmd);
        } catch (DbException ex) {
            OnConnectionValidationFailed(dbCnx, ex);
            throw;
        }
    }

    private async Task<TResult> RunAsync<TResult>(string sql, object param, CancellationToken cancellationToken, Func<DbCommand, Task<TResult>> run) {
        using var dbCnx = await OpenConnectionAsync(cancellationToken);
        using var dbCmd = CreateDbCommand(dbCnx, new CommandDefinition(sql, param, cancellationToken: cancellationToken));

        try {
            return await run(dbCmd);
        } catch (DbException ex) {
            await OnConnectionValidationFailedAsync(dbCnx, ex, cancellationToken);
            throw;
        }
    }

    private IDbConnection OpenConnection() {
        for (var attempt = 1; ; attempt++) {
            // A throw from here, such as one from a subclass availability check, leaves the loop
            // without being recorded as an open failure.
            var dbCnx = CreateDbConnection(cnx.GetConnectionString(false));

            try {
                dbCnx.Open();
                lastOpenFailure = null;
                return dbCnx;
            } catch (Exception ex) {
                // Set before the hook runs, so the hook sees a failure it may clear.
                lastOpenFailure = DateTime.UtcNow;
                OnConnectionOpenFailed(dbCnx, ex, attempt, MaxAttempts);

                if (!CanRetryOpen(dbCnx, attempt)) {
                    throw;
                }
            }
        }
    }

    private async Task<IDbConnection> OpenConnectionAsync(CancellationToken cancellationToken) {
        for (var attempt = 1; ; attempt++) {
            var dbCnx = await CreateDbConnectionAsync(cnx.GetConnectionString(false), cancellationToken);

            try {
                // The cast requires the connections from CreateDbConnectionAsync to derive from
                // DbConnection, since IDbConnection has no async open.
                await ((DbConnection)dbCnx).OpenAsync(cancellationToken);
                lastOpenFailure = null;
                return dbCnx;
            } catch (Exception ex) {
                lastOpenFailure = DateTime.UtcNow;
                await OnConnectionOpenFailedAsync(dbCnx, ex, attempt, MaxAttempts, cancellationToken);

                if (!CanRetryOpen(dbCnx, attempt)) {
                    throw;
                }
            }
        }
    }

    // Un nouvel essai n'a de sens que si le gestionnaire d'échec a réinitialisé l'état de la connexion.
    private bool CanRetryOpen(IDbConnection dbCnx, int attempt) {
        // The failed connection is disposed whether or not a retry follows; each attempt creates a
        // new one.
        dbCnx.Dispose();
        // Even after a reset, attempt 3 returns false and its exception is rethrown. A hook that
        // always resets therefore gets attempts 1, 2 and 3.
        return attempt < MaxAttempts && lastOpenFailure == null;
    }
}
