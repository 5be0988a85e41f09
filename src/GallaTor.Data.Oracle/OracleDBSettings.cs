/*
 * Carries the Oracle connection settings: data source, user, password and extra connection-string
 * options. The parameterless constructor starts every string as empty. The copy constructor clones
 * another settings object after checking that it is for Oracle.
 */
using GallaTor.Data.Common;
using GallaTor.Hosting;
using GallaTor.Logging;

namespace GallaTor.Data.Oracle;

public sealed class OracleDBSettings: IDbSettings, IApplicationSettings {
    public OracleDBSettings() {
        DataSource = string.Empty;
        User = string.Empty;
        Password = string.Empty;
        ComplementChaineConnexion = string.Empty;
    }

    public OracleDBSettings(IDbSettings dbSettings) {
        ArgumentNullException.ThrowIfNull(dbSettings, nameof(dbSettings));

        // A non-Oracle type goes to ThrowIfMismatch. The cast below also needs the object to be an
        // OracleDBSettings, or it throws InvalidCastException.
        if (dbSettings.DatabaseType != DatabaseType.Oracle) {
            DbSettingsMismatchException.ThrowIfMismatch(DatabaseType.Oracle, dbSettings);
        }

        var oraDbSettings = (OracleDBSettings)dbSettings;

        DataSource = oraDbSettings.DataSource;
        User = oraDbSettings.User;
        Password = oraDbSettings.Password;
        ComplementChaineConnexion = oraDbSettings.ComplementChaineConnexion;
    }

    #region IDbSettings Membres

    public DatabaseType DatabaseType => DatabaseType.Oracle;

    public string DataSource {
        get;
        set;
    }

    [HideInLog]
    public string User {
        get;
        set;
    }

    [HideInLog]
    public string Password {
        get;
        set;
    }

    public string ComplementChaineConnexion {
        get;
        set;
    }

    #endregion

}
