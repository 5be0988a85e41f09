/*
 * Raised when settings for one database type reach code for another; ThrowIfMismatch compares the
 * settings' own type with the expected one and names both in the message.
 */
namespace GallaTor.Data.Common;

public sealed class DbSettingsMismatchException: Exception {
    public DbSettingsMismatchException(string message): base(message) {
    }

    public static void ThrowIfMismatch(DatabaseType expected, IDbSettings settings) {
        if (settings.DatabaseType != expected) {
            throw new DbSettingsMismatchException($"Les paramètres de type {settings.DatabaseType} ne conviennent pas à une base de type {expected}.");
        }
    }
}
