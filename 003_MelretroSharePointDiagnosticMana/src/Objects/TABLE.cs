/*
 * A data object with no fields: ReadDataReader returns an empty instance without reading any
 * column, and LogLoadInsertParms handles only the return value and the fallback case.
 */
using System;
using System.Data.SqlClient;


using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

/// <summary> Default
/// </summary>
namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>TABLE object - TABLE
    /// </summary>

    [Serializable]
    public class TABLE : SPDataObject
    {
      
      
      public static TABLE ReadDataReader(SqlDataReader dataReader)
      {
          TABLE obj = new TABLE();
          
          return obj;
      } // end readdatareader

      /// <summary>Load the parameters for an insert stored procedure
      /// </summary>
      public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
      {
          foreach (SqlParameter parameter in parameters)
          {
              switch (parameter.ParameterName)
              {
                  case "@RETURN_VALUE":
                      break;
                  // With no known names, every parameter other than the return value lands here,
                  // is logged at info level, and gets null or an empty string by its nullability.
                  default:
                      logX.Info("Unknown SQLInput Parameter Name: " + parameter.ParameterName);
                      if (parameter.IsNullable)
                      { parameter.Value = null; }
                      else
                      { parameter.Value = ""; }
                      break;
              }
              // Each parameter's final value is logged at debug level, including the untouched
              // return value.
              logX.DebugFormat("{0} = {1}", parameter.ParameterName, parameter.Value);
           }
      } // end load insert parms
    } // end type

} // end namespace
