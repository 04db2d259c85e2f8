/// <summary>
/// Three enums giving zero-based codes for database actions, ADO.NET connection kinds and database
/// server products.
/// </summary>
public enum DBActions
{
    Add=0,
    Update=1,
    Delete=2
}
public enum DBConnectionType
{
    SqlConnection = 0,
    OracleDbConnection = 1,
    OdbcConnection = 2,
    OleDbConnection = 3
}
public enum DatabaseType
{
    MSSQL = 0,
    Oracle = 1,
    DB2 = 2,
    MySql = 3,
    Sybase = 4,
    Access = 5
}
