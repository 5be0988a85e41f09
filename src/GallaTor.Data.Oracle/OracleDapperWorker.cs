using System.Data;
using System.Data.Common;
using GallaTor.Data.Common;
using GallaTor.Extensions;
using GallaTor.Monitoring;

namespace GallaTor.Data.Oracle;

public abstract class OracleDapperWorker: DapperDBWorker {
    protected OracleDapperWorker(OracleConnectionString cnx, IServiceProvider serviceProvider, string schema): base(DatabaseType.Oracle, cnx, serviceProvider, 60, schema) {
    }

    protected override IDbConnection CreateDbConnection(string cnxString) {
        CheckDBAvailability();
        return new global::Oracle.ManagedDataAccess.Client.OracleConnection(cnxString);
    }

    protected override async Task<IDbConnection> CreateDbConnectionAsync(string cnxString, CancellationToken cancellationToken = default) {
        await CheckDBAvailabilityAsync(cancellationToken);
        return new global::Oracle.ManagedDataAccess.Client.OracleConnection(cnxString);
    }

    protected override void OnConnectionValidationFailed(IDbConnection dbCnx, Exception exception) {
        if (dbCnx is global::Oracle.ManagedDataAccess.Client.OracleConnection oraCnx) {
            global::Oracle.ManagedDataAccess.Client.OracleConnection.ClearPool(oraCnx);
            ResetConnectionState();
            LogWarning(CB_Data_Oracle.OracleDapperWorker_SqlPoolCleared_Warning.ToFormat(exception.HResult, DatabaseName));
        }
    }

    protected override Task OnConnectionValidationFailedAsync(IDbConnection dbCnx, Exception exception, CancellationToken cancellationToken) {
        if (dbCnx is global::Oracle.ManagedDataAccess.Client.OracleConnection oraCnx) {
            global::Oracle.ManagedDataAccess.Client.OracleConnection.ClearPool(oraCnx);
            ResetConnectionState();
            LogWarning(CB_Data_Oracle.OracleDapperWorker_SqlPoolCleared_Warning.ToFormat(exception.HResult, DatabaseName));
        }

        return Task.CompletedTask;
    }

    protected override void OnConnectionOpenFailed(IDbConnection dbCnx, Exception exception, int attempt, int maxAttempts) {
        if (dbCnx is global::Oracle.ManagedDataAccess.Client.OracleConnection oraCnx && ShouldClearPool(exception)) {
            global::Oracle.ManagedDataAccess.Client.OracleConnection.ClearPool(oraCnx);
            ResetConnectionState();
            LogWarning(CB_Data_Oracle.OracleDapperWorker_SqlPoolClearedWithAttempts_Warning.ToFormat(exception.HResult, DatabaseName, attempt, maxAttempts));
        }
    }

    protected override Task OnConnectionOpenFailedAsync(IDbConnection dbCnx, Exception exception, int attempt, int maxAttempts, CancellationToken cancellationToken) {
        if (dbCnx is global::Oracle.ManagedDataAccess.Client.OracleConnection oraCnx && ShouldClearPool(exception)) {
            global::Oracle.ManagedDataAccess.Client.OracleConnection.ClearPool(oraCnx);
            ResetConnectionState();
            LogWarning(CB_Data_Oracle.OracleDapperWorker_SqlPoolClearedWithAttempts_Warning.ToFormat(exception.HResult, DatabaseName, attempt, maxAttempts));
        }

        return Task.CompletedTask;
    }

    protected override bool InternalCompactDatabase(DatabaseShrinkMode shrinkMode, int shrinkTimeOut, TickProgress progress) {
        throw new NotImplementedException(CB_Data_Oracle.OracleDapperWorker_InternalCompactDatabase_NotImplementedException);
    }

    protected override Task<bool> InternalCompactDatabaseAsync(DatabaseShrinkMode shrinkMode, int shrinkTimeOut, TickProgress progress, CancellationToken cancellationToken = default)
    {
        throw new NotImplementedException(CB_Data_Oracle.OracleDapperWorker_InternalCompactDatabaseAsync_NotImplementedException);
    }

    [CLSCompliant(false)]
    protected override DbCommand CreateDbCommand(IDbConnection dbCnx, Dapper.CommandDefinition command) {
        var oraCnx = (global::Oracle.ManagedDataAccess.Client.OracleConnection)dbCnx;
        var oraTran = (global::Oracle.ManagedDataAccess.Client.OracleTransaction)command.Transaction;
        var oraCmd = new global::Oracle.ManagedDataAccess.Client.OracleCommand(command.CommandText, oraCnx) {
            Transaction = oraTran,
            //Oracle fonctionne avec des paramètres positionné alors que SQlServer fonctionnement avec des paramètres nommés. Essayons le positionnement
            CommandTimeout = command.CommandTimeout ?? DefaultTimeOut,
            CommandType = command.CommandType ?? System.Data.CommandType.Text
        };

        if (command.Parameters != null) {
            var paramType = command.Parameters.GetType();

            if (typeof(Dapper.DynamicParameters).IsAssignableFrom(paramType)) {
                throw new NotSupportedException(CB_Data_Oracle.OracleDapperWorker_CreateDbCommand_NotSupportedException);
            }

            foreach (var prop in paramType.GetProperties()) {
                var value = prop.GetValue(command.Parameters);
                _ = oraCmd.Parameters.Add(new global::Oracle.ManagedDataAccess.Client.OracleParameter(prop.Name, value ?? DBNull.Value));
            }
        }

        return oraCmd;
    }

    private static bool ShouldClearPool(Exception exception) {
        return exception switch {
            global::Oracle.ManagedDataAccess.Client.OracleException => true,
            TimeoutException => true,
            System.OperationCanceledException => false,
            _ => false
        };
    }

}
