/*
 * Row type for the SQLite tests; Dapper fills its settable properties from the Name and Age
 * columns.
 */
namespace GallaTor.Data.Oracle.Tests;

public sealed class Person {
    public string Name {
        get;
        set;
    }

    public int Age {
        get;
        set;
    }
}
