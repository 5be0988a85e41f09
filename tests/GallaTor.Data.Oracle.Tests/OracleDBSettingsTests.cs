/*
 * The test class implements IDbSettings itself and reports SqlServer, so it can be passed to the
 * OracleDBSettings copy constructor. This checks that the mismatch error names both types,
 * alongside a normal field-by-field copy.
 */
using GallaTor.Data.Common;

namespace GallaTor.Data.Oracle.Tests;

public sealed class OracleDBSettingsTests: IDbSettings {
    public DatabaseType DatabaseType => DatabaseType.SqlServer;

    [Fact]
    public void CopiesOracleSettingsAndRefusesOtherDatabases() {
        var source = new OracleDBSettings { DataSource = "db", User = "hr", Password = "p", ComplementChaineConnexion = ";Pooling=false" };
        var copy = new OracleDBSettings(source);

        Assert.Equal(("db", "hr", "p", ";Pooling=false"), (copy.DataSource, copy.User, copy.Password, copy.ComplementChaineConnexion));
        var ex = Assert.Throws<DbSettingsMismatchException>(() => new OracleDBSettings(this));
        Assert.Contains("SqlServer", ex.Message);
        Assert.Contains("Oracle", ex.Message);
    }
}
