/*
 * Settings contract that exposes only the database type the settings are for.
 */
namespace GallaTor.Data.Common;

public interface IDbSettings {
    DatabaseType DatabaseType {
        get;
    }
}
