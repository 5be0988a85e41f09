/*
 * Exercises the DapperDBWorker rules on SQLite files: row mapping and affected-row counts, the
 * validation hook on a failing statement, and the single-attempt open followed by the cool-down.
 */
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;

namespace GallaTor.Data.Oracle.Tests;

public sealed class DapperDBWorkerTests {
    private readonly ServiceProvider services = new ServiceCollection().AddFakeLogging().BuildServiceProvider();

    [Fact]
    public async Task QueryMapsRowsAndExecuteCountsThem() {
        var worker = new SqliteWorker(Path.GetTempFileName(), services);

        // SQLite is expected to report 0 affected rows for the table creation and 2 for the
        // two-row insert.
        Assert.Equal(0, worker.Run("create table person (Name text, Age integer)"));
        Assert.Equal(2, worker.Run("insert into person values ('Ana', 30), ('Léo', 7)"));
        Assert.Equal(new[] { "Léo", "Ana" }, worker.Select<Person>("select Name, Age from person order by Age").Select(p => p.Name));
        Assert.Equal(30, (await worker.SelectAsync<Person>("select Name, Age from person order by Age")).Last().Age);
    }

    [Fact]
    public void FailingStatementCallsValidationHookThenReachesCaller() {
        var worker = new SqliteWorker(Path.GetTempFileName(), services);

        var ex = Assert.Throws<SqliteException>(() => worker.Run("select * from missing"));
        Assert.Same(ex, Assert.Single(worker.ValidationFailures));
    }

    [Fact]
    public void OpenFailureWithoutResetStopsAtFirstAttemptThenFailsAtOnce() {
        // The parent directory does not exist, so the open fails; SqliteWorker never resets state,
        // so attempt 1 is the only one.
        var worker = new SqliteWorker(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "x.db"), services);

        Assert.Throws<SqliteException>(() => worker.Run("select 1"));
        Assert.Equal(new[] { 1 }, worker.OpenFailures);
        // The second call hits the 60-second cool-down in CreateDbConnection before any open, so
        // no failure is added; 'main' is the schema name the worker passes.
        Assert.Contains("'main'", Assert.Throws<InvalidOperationException>(() => worker.Run("select 1")).Message);
        Assert.Single(worker.OpenFailures);
    }
}
