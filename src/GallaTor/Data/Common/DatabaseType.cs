/*
 * Database kinds used to check settings and to name the database in availability errors.
 */
namespace GallaTor.Data.Common;

public enum DatabaseType {
    Oracle,
    SqlServer
}
