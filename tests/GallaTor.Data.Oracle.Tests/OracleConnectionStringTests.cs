/*
 * Checks OracleConnectionString built from settings and from parsed text, in clear and masked
 * form.
 */
namespace GallaTor.Data.Oracle.Tests;

public sealed class OracleConnectionStringTests {
    [Fact]
    public void SettingsGiveClearAndMaskedConnectionStrings() {
        var settings = new OracleDBSettings { DataSource = "db:1521/FREE", User = "hr", Password = "secret", ComplementChaineConnexion = ";Pooling=false" };
        var cnx = new OracleConnectionString(settings);

        // The complement is appended as given, so its leading ';' produces ';;'. Masking replaces
        // both the user and the password with asterisks.
        Assert.Equal("Data Source=db:1521/FREE;User Id=hr;Password=secret;;Pooling=false", cnx.GetConnectionString(false));
        Assert.Equal("Data Source=db:1521/FREE;User Id=********;Password=********;;Pooling=false", cnx.GetConnectionString(true));
        // With an empty complement, the built string ends on the password's ';'.
        Assert.Equal("Data Source=db;User Id=u;Password=p;", OracleConnectionString.BuildConnectionString("db", "u", "p", string.Empty));
    }

    [Fact]
    public void ParseReadsKnownKeysAndKeepsTheOthers() {
        // Keys match regardless of case and surrounding spaces, the password keeps its inner '=',
        // and unknown keys follow the known ones in input order.
        var cnx = OracleConnectionString.Parse("Pooling=false; user id = hr;Data Source=db:1521/FREE;Password=se=cret;Connection Timeout=5;");
        var clear = cnx.GetConnectionString(false);

        Assert.Equal(("hr", "se=cret"), (cnx.DBUser, cnx.DBPassword));
        Assert.Equal("Data Source=db:1521/FREE;User Id=hr;Password=se=cret;;Pooling=false;Connection Timeout=5", clear);
        // Parsing the produced string again gives it back unchanged.
        Assert.Equal(clear, OracleConnectionString.Parse(clear).GetConnectionString(false));
        // Empty input still gives the three known keys, each with an empty value.
        Assert.Equal("Data Source=;User Id=;Password=;", OracleConnectionString.Parse(string.Empty).GetConnectionString(false));
    }
}
