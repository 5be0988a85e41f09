/*
 * Oracle worker whose one query returns the server's current date, with the connection's user name
 * as its schema name; Single throws unless exactly one row comes back.
 */
namespace GallaTor.Data.Oracle.Example;

public sealed class SysdateWorker: OracleDapperWorker {
    public SysdateWorker(OracleConnectionString cnx, IServiceProvider serviceProvider): base(cnx, serviceProvider, cnx.DBUser) {
    }

    public DateTime GetSysdate() {
        return Query<DateTime>("select sysdate from dual").Single();
    }
}
