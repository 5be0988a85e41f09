/*
 * Holds the parts of an Oracle connection string (data source, user, password and extra options)
 * and rebuilds the full string from them. Parse splits an existing string into settings and hands
 * them to the constructor. InternalGetConnectionString and BuildConnectionString both go through
 * InternalBuildConnectionString, which can mask the credentials.
 */
using System.Text;
using GallaTor.Extensions;

namespace GallaTor.Data.Oracle;

public sealed class OracleConnectionString: DbConnectionString {
    /// <summary>
    /// User and password go through the base class's SetDBUser and SetDBPassword, so
    /// InternalGetConnectionString reads them back as DBUser and DBPassword.
    /// </summary>
    public OracleConnectionString(OracleDBSettings settings): base(settings) {
        ArgumentNullException.ThrowIfNull(settings, nameof(settings));
        DataSource = settings.DataSource;
        SetDBUser(settings.User);
        SetDBPassword(settings.Password);
        ComplementChaineConnexion = settings.ComplementChaineConnexion;
    }

    internal string ComplementChaineConnexion {
        get;
        private set;
    }

    internal string DataSource {
        get;
        private set;
    }

    public static string BuildConnectionString(string sDataSource, string sUser, string sPwd, string complements) {
        return InternalBuildConnectionString(sDataSource, sUser, sPwd, complements, false);
    }

    /// <summary>
    /// Data Source, User Id and Password are taken out of the parsed pairs, and each is set to an
    /// empty string when absent. Every other pair with a non-empty key is kept in the complement.
    /// For example, pairs Data Source=db, User Id=u, Password=p and Pooling=false give DataSource
    /// db, User u, Password p and complement ;Pooling=false.
    /// </summary>
    public static OracleConnectionString Parse(string cnxString) {
        var settings = new OracleDBSettings();
        var parsedCnxString = cnxString.ParseConnectionString();

        if (parsedCnxString.TryGetValue("Data Source", out var dataSource)) {
            settings.DataSource = dataSource;
            parsedCnxString.Remove("Data Source");
        } else {
            settings.DataSource = string.Empty;
        }

        if (parsedCnxString.TryGetValue("User Id", out var userId)) {
            settings.User = userId;
            parsedCnxString.Remove("User Id");
        } else {
            settings.User = string.Empty;
        }

        if (parsedCnxString.TryGetValue("Password", out var pwd)) {
            settings.Password = pwd;
            parsedCnxString.Remove("Password");
        } else {
            settings.Password = string.Empty;
        }

        var compl = new StringBuilder();

        foreach (var keyValue in parsedCnxString) {
            if (!string.IsNullOrEmpty(keyValue.Key)) {
                compl.Append(";" + keyValue.Key + "=" + keyValue.Value);
            }
        }

        settings.ComplementChaineConnexion = compl.ToString();
        return new OracleConnectionString(settings);
    }

    protected override string InternalGetConnectionString(bool secured) {
        return InternalBuildConnectionString(DataSource, DBUser, DBPassword, ComplementChaineConnexion, secured);
    }

    private static string InternalBuildConnectionString(string sDataSource, string sUser, string sPwd, string complements, bool secured) {
        // With secured set, both user and password become asterisks, while the data source and
        // complements stay as given.
        if (secured) {
            sUser = "********";
            sPwd = "********";
        }

        return $"Data Source={sDataSource};User Id={sUser};Password={sPwd};{complements}";
    }
}
