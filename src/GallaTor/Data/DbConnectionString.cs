/*
 * Base for connection strings: it holds a user and password set by subclasses and asks them to
 * build the string either in clear or with secrets masked. The constructor only rejects null
 * settings and keeps nothing from them.
 */
using GallaTor.Data.Common;

namespace GallaTor.Data;

public abstract class DbConnectionString {
    protected DbConnectionString(IDbSettings settings) {
        ArgumentNullException.ThrowIfNull(settings, nameof(settings));
    }

    public string DBUser {
        get;
        private set;
    }

    public string DBPassword {
        get;
        private set;
    }

    public string GetConnectionString(bool secured) {
        return InternalGetConnectionString(secured);
    }

    protected void SetDBUser(string user) {
        DBUser = user;
    }

    protected void SetDBPassword(string password) {
        DBPassword = password;
    }

    protected abstract string InternalGetConnectionString(bool secured);
}
