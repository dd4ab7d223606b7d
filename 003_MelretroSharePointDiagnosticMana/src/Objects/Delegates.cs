using System.Data.SqlClient;
using BBS.TracerX;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>
    /// Sets the values of a stored procedure's parameters; index 0 holds @RETURN_VALUE.
    /// </summary>
    public delegate void InputParamsMapper(SqlParameter[] parameters, Logger logX);

    /// <summary>
    /// Reads the first row an insert procedure returns back into the object that was inserted.
    /// </summary>
    public delegate void ResultSetMapper(SqlDataReader dataReader, SPDataObject configuration);

    /// <summary>
    /// Called once for each row of a result set.
    /// </summary>
    public delegate void ReadDataReader(SqlDataReader dataReader);

    /// <summary>
    /// Runs on the open connection before the query.
    /// </summary>
    public delegate void RunPreSql(SqlConnection connection);

    /// <summary>
    /// Runs on the open connection after the query's rows have been read.
    /// </summary>
    public delegate void RunPostSql(SqlConnection connection);
}
