/*
 * Oracle-specific Dapper worker that creates OracleConnection and OracleCommand objects for the
 * base DapperDBWorker and reacts to connection failures by clearing the Oracle connection pool.
 * Each connection factory checks database availability first and returns the connection unopened.
 * When validation of a connection fails, the pool is always cleared; on a failed open, it is
 * cleared only for Oracle or timeout errors. Both paths then reset connection state and log a
 * warning. The async hooks do the same work synchronously and return a completed task.
 */
using System.Data;
using System.Data.Common;
using Dapper;
using GallaTor.Data.Common;
using GallaTor.Extensions;
using GallaTor.Monitoring;
using Oracle.ManagedDataAccess.Client;

namespace GallaTor.Data.Oracle;

public abstract class OracleDapperWorker: DapperDBWorker {
    protected OracleDapperWorker(OracleConnectionString cnx, IServiceProvider serviceProvider, string schema): base(DatabaseType.Oracle, cnx, serviceProvider, 60, schema) {
    }

    protected override IDbConnection CreateDbConnection(string cnxString) {
        CheckDBAvailability();
        return new OracleConnection(cnxString);
    }

    protected override async Task<IDbConnection> CreateDbConnectionAsync(string cnxString, CancellationToken cancellationToken = default) {
        await CheckDBAvailabilityAsync(cancellationToken);
        return new OracleConnection(cnxString);
    }

    /// <summary>
    /// Connections that are not OracleConnection are ignored. ClearPool empties the pool that this
    /// connection belongs to, so later opens do not reuse its pooled connections.
    /// </summary>
    protected override void OnConnectionValidationFailed(IDbConnection dbCnx, Exception exception) {
        if (dbCnx is OracleConnection oraCnx) {
            OracleConnection.ClearPool(oraCnx);
            ResetConnectionState();
            LogWarning(CB_Data_Oracle.OracleDapperWorker_SqlPoolCleared_Warning.ToFormat(exception.HResult, DatabaseName));
        }
    }

    protected override Task OnConnectionValidationFailedAsync(IDbConnection dbCnx, Exception exception, CancellationToken cancellationToken) {
        if (dbCnx is OracleConnection oraCnx) {
            OracleConnection.ClearPool(oraCnx);
            ResetConnectionState();
            LogWarning(CB_Data_Oracle.OracleDapperWorker_SqlPoolCleared_Warning.ToFormat(exception.HResult, DatabaseName));
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Here attempt and maxAttempts are used only in the warning text.
    /// </summary>
    protected override void OnConnectionOpenFailed(IDbConnection dbCnx, Exception exception, int attempt, int maxAttempts) {
        if (dbCnx is OracleConnection oraCnx && ShouldClearPool(exception)) {
            OracleConnection.ClearPool(oraCnx);
            ResetConnectionState();
            LogWarning(CB_Data_Oracle.OracleDapperWorker_SqlPoolClearedWithAttempts_Warning.ToFormat(exception.HResult, DatabaseName, attempt, maxAttempts));
        }
    }

    protected override Task OnConnectionOpenFailedAsync(IDbConnection dbCnx, Exception exception, int attempt, int maxAttempts, CancellationToken cancellationToken) {
        if (dbCnx is OracleConnection oraCnx && ShouldClearPool(exception)) {
            OracleConnection.ClearPool(oraCnx);
            ResetConnectionState();
            LogWarning(CB_Data_Oracle.OracleDapperWorker_SqlPoolClearedWithAttempts_Warning.ToFormat(exception.HResult, DatabaseName, attempt, maxAttempts));
        }

        return Task.CompletedTask;
    }

    protected override bool InternalCompactDatabase(DatabaseShrinkMode shrinkMode, int shrinkTimeOut, TickProgress progress) {
        throw new NotImplementedException(CB_Data_Oracle.OracleDapperWorker_InternalCompactDatabase_NotImplementedException);
    }

    protected override Task<bool> InternalCompactDatabaseAsync(DatabaseShrinkMode shrinkMode, int shrinkTimeOut, TickProgress progress, CancellationToken cancellationToken = default) {
        throw new NotImplementedException(CB_Data_Oracle.OracleDapperWorker_InternalCompactDatabaseAsync_NotImplementedException);
    }

    [CLSCompliant(false)]
    protected override DbCommand CreateDbCommand(IDbConnection dbCnx, CommandDefinition command) {
        // Both casts throw InvalidCastException if the connection or transaction comes from
        // another provider; a null transaction stays null.
        var oraCnx = (OracleConnection)dbCnx;
        var oraTran = (OracleTransaction)command.Transaction;
        var oraCmd = new OracleCommand(command.CommandText, oraCnx) {
            Transaction = oraTran,
            //Oracle fonctionne avec des paramètres positionné alors que SQlServer fonctionnement avec des paramètres nommés. Essayons le positionnement
            CommandTimeout = command.CommandTimeout ?? DefaultTimeOut,
            CommandType = command.CommandType ?? CommandType.Text
        };

        // Each public property of a plain or anonymous parameter object becomes an OracleParameter
        // named after it, and null is sent as DBNull.Value. For example, new { Id = 5, Name =
        // (string)null } adds Id=5 and Name=DBNull. OracleCommand binds by position unless
        // BindByName is set, so properties must come back from reflection in the order of the
        // placeholders.
        if (command.Parameters != null) {
            var paramType = command.Parameters.GetType();

            // DynamicParameters, or any subclass of it, is rejected with NotSupportedException
            // before reflection runs.
            if (typeof(DynamicParameters).IsAssignableFrom(paramType)) {
                throw new NotSupportedException(CB_Data_Oracle.OracleDapperWorker_CreateDbCommand_NotSupportedException);
            }

            foreach (var prop in paramType.GetProperties()) {
                var value = prop.GetValue(command.Parameters);
                _ = oraCmd.Parameters.Add(new OracleParameter(prop.Name, value ?? DBNull.Value));
            }
        }

        return oraCmd;
    }

    /// <summary>
    /// OracleException and TimeoutException clear the pool. Cancellations and any other exception
    /// leave it intact, so a cancelled open does not discard pooled connections.
    /// </summary>
    private static bool ShouldClearPool(Exception exception) {
        return exception switch {
            OracleException => true,
            TimeoutException => true,
            OperationCanceledException => false,
            _ => false
        };
    }

}
