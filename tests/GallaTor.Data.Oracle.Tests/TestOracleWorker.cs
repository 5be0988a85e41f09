/*
 * Exposes OracleDapperWorker's protected query and command-building paths to tests, with 'HR' as
 * the schema name that appears in open-failure warnings.
 */
using System.Data.Common;
using Dapper;

namespace GallaTor.Data.Oracle.Tests;

public sealed class TestOracleWorker: OracleDapperWorker {
    public TestOracleWorker(OracleConnectionString cnx, IServiceProvider serviceProvider): base(cnx, serviceProvider, "HR") {
    }

    public IEnumerable<int> SelectOne() {
        return Query<int>("select 1 from dual");
    }

    public Task<IEnumerable<int>> SelectOneAsync() {
        return QueryAsync<int>("select 1 from dual");
    }

    public DbCommand Command(CommandDefinition command) {
        // Builds the command on a connection made from a fixed string, without going through the
        // base open and retry path.
        return CreateDbCommand(CreateDbConnection("Data Source=db"), command);
    }
}
