/*
 * Checks OracleDapperWorker through TestOracleWorker: repeated opens against an unreachable
 * server, command building, and the refusal to compact.
 */
using System.Net;
using System.Net.Sockets;
using Dapper;
using GallaTor.Data.Common;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Testing;
using Oracle.ManagedDataAccess.Client;

namespace GallaTor.Data.Oracle.Tests;

public sealed class OracleDapperWorkerTests {
    private readonly ServiceProvider services = new ServiceCollection().AddFakeLogging().BuildServiceProvider();

    [Fact]
    public async Task OpenTriesThreeTimesThenThrows() {
        // Port 0 makes the system choose a free port, which is released at once, so nothing
        // listens there and each open is refused.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var worker = new TestOracleWorker(OracleConnectionString.Parse($"Data Source=127.0.0.1:{port}/FREE;User Id=u;Password=p"), services);

        Assert.Throws<OracleException>(() => worker.SelectOne());
        await Assert.ThrowsAsync<OracleException>(worker.SelectOneAsync);
        var warnings = services.GetFakeLogCollector().GetSnapshot().Select(r => r.Message).ToList();
        // Six warnings mean three attempts for each call, sync then async. The base allows the
        // later attempts only when the open-failure hook resets the failure state.
        Assert.Equal(6, warnings.Count);

        for (var i = 0; i < 6; i++) {
            // i % 3 + 1 numbers them 1, 2, 3, then 1, 2, 3 again, each against the schema name
            // 'HR'.
            Assert.Contains($"Échec de l'ouverture de la base de données 'HR' (tentative {i % 3 + 1}/3)", warnings[i]);
        }
    }

    [Fact]
    public void CreateDbCommandBindsPropertiesInOrder() {
        var worker = new TestOracleWorker(OracleConnectionString.Parse("Data Source=db"), services);
        // The anonymous object's properties become parameters in declaration order, b then a, with
        // the null value kept as null.
        var oraCmd = (OracleCommand)worker.Command(new CommandDefinition("select :b, :a from dual", new { b = 2, a = (string)null }));

        // With no timeout in the definition the command gets 60 seconds, while an explicit timeout
        // of 5 is kept as is.
        Assert.Equal(("select :b, :a from dual", 60), (oraCmd.CommandText, oraCmd.CommandTimeout));
        Assert.Equal(new[] { "b", "a" }, oraCmd.Parameters.Cast<OracleParameter>().Select(p => p.ParameterName));
        Assert.Equal(new object[] { 2, null }, oraCmd.Parameters.Cast<OracleParameter>().Select(p => p.Value));
        Assert.Equal(5, worker.Command(new CommandDefinition("select 1 from dual", commandTimeout: 5)).CommandTimeout);
        // DynamicParameters is rejected with NotSupportedException.
        var ex = Assert.Throws<NotSupportedException>(() => worker.Command(new CommandDefinition("select 1 from dual", new DynamicParameters())));
        Assert.StartsWith("CreateDbCommand n'est pas encore implémenté", ex.Message);
    }

    [Fact]
    public async Task CompactDatabaseIsDeclined() {
        var worker = new TestOracleWorker(OracleConnectionString.Parse("Data Source=db"), services);

        // Both compaction entry points report NotImplementedException with the same message.
        Assert.Equal("La méthode n'est pas implémentée.", Assert.Throws<NotImplementedException>(() => worker.CompactDatabase(DatabaseShrinkMode.Default, 0, null)).Message);
        var ex = await Assert.ThrowsAsync<NotImplementedException>(() => worker.CompactDatabaseAsync(DatabaseShrinkMode.Default, 0, null));
        Assert.Equal("La méthode n'est pas implémentée.", ex.Message);
    }
}
