/*
 * Stores and reads the links between an alert response and the servers it covers, one object per
 * row pairing ResponseID with SPServerID. GetSPAlertResponseServers_byResponseID builds its list
 * by calling ReadDataReader once per row. AddSPAlertResponseServer hands the object itself to
 * RunStandardInsert, and LogLoadInsertParms maps its fields onto the procedure's parameters by
 * name. A bare server ID can stand in for an object through the int constructor and implicit
 * conversions, which leave ResponseID at 0 until the caller sets it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;


using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

/// <summary> SPAlertResponseServers
/// </summary>
namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>SPAlertResponseServers object - SPAlertResponseServers
    /// </summary>

    [Serializable]
    public class SPAlertResponseServers : SPDataObject
    {
      // Sql Field Name	Display Text	PROPERTY NAME	Type/Length/Null	default
      // p_AddSPAlertResponseServers		SP # p_AddSPAlertResponseServers
      // p_GetSPAlertResponseServers_byResponseID		SP # p_GetSPAlertResponseServers_byResponseID
      // OK - DONE	Server	SPServerID	INT	0
      // OK - DONE	ResponseID	ResponseID	INT	0
      public string something = "";
      public int ResponseID;
      public int SPServerID;
      
      public SPAlertResponseServers()
      { ;
      } // end constructor
      
      /// <summary>
      /// Sets only the server, so ResponseID must still be set before AddSPAlertResponseServer.
      /// </summary>
      public SPAlertResponseServers(int server)
      {
          this.SPServerID = server;
      } // end constructor
      
      public SPAlertResponseServers(SPAlertResponseServers response)
      {
          this.ResponseID = response.ResponseID;
          this.SPServerID = response.SPServerID;
      } // end constructor

      /// <summary>
      /// Lets an int be assigned where a link is expected, e.g. SPAlertResponseServers s = 12 gives
      /// SPServerID 12 and ResponseID 0.
      /// </summary>
      public static implicit operator SPAlertResponseServers(int server)
      {
            return new SPAlertResponseServers(server);
      }

      public static implicit operator int( SPAlertResponseServers s )
      {
          return s.SPServerID;
      }
      
      public static SPAlertResponseServers ReadDataReader(SqlDataReader dataReader)
      {
          SPAlertResponseServers obj = new SPAlertResponseServers();
          // The casts unbox the column values, so a NULL or non-int column throws
          // InvalidCastException instead of yielding 0.
          obj.ResponseID = (int)dataReader["ResponseID"];
          obj.SPServerID = (int)dataReader["SPServerID"];
          
          return obj;
      } // end readdatareader

      /// <summary>Load the parameters for the stored procedure: p_AddSPAlertResponseServers
      /// </summary>
      public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
      {
          foreach (SqlParameter parameter in parameters)
          {
              // Matching on the name means the order in which the procedure declares its
              // parameters does not matter; the return value parameter is left untouched.
              switch (parameter.ParameterName)
              {
                  case "@RETURN_VALUE":
                      break;
                  case "@ResponseID":
                      parameter.Value = ResponseID;
                      break;
                  case "@SPServerID":
                      parameter.Value = SPServerID;
                      break;
                  // A parameter with no matching field is logged and set to null if nullable or to
                  // an empty string otherwise, so the call still goes ahead.
                  default:
                      logX.Info("Unknown SQLInput Parameter Name: " + parameter.ParameterName);
                      if (parameter.IsNullable)
                      { parameter.Value = null; }
                      else
                      { parameter.Value = ""; }
                      break;
              }
              logX.DebugFormat("{0} = {1}", parameter.ParameterName, parameter.Value);
           }
      } // end load insert parms

      #region extra partials for the SQL functions

      public SPAlertResponseServers AddSPAlertResponseServer()
      {
          using (logX.DebugCall())
          {
              RepositoryHelper.RunStandardInsert("p_AddSPAlertResponseServers", this);
              return this;
          }
      } // end add
	  
      /// <summary>Get the attached data for this configuration item using the stored procedure: p_GetSPAlertResponseServers_byResponseID
      /// </summary>
      public static List<SPAlertResponseServers> GetSPAlertResponseServers_byResponseID(int ResponseID)
      {
          InputParamsMapper inputMapper = null;
          using (logX.DebugCall())
          {
              List<SPAlertResponseServers> ret = new List<SPAlertResponseServers>();
              String procedureName = "p_GetSPAlertResponseServers_byResponseID";
              if (inputMapper == null)
              { // add parameters to the proc here
                  // The delegate captures the ResponseID argument and writes it into the second
                  // parameter by position, not by name, so it relies on the parameter order the
                  // helper supplies.
                  inputMapper = delegate(SqlParameter[] parameters, Logger log)
                  {
                      logX.DebugFormat("ResponseID = {0}", (object)ResponseID);
                      parameters[1].Value = ResponseID;
                  };
              }

              // The reader callback runs once per returned row, appending to ret; with no rows the
              // list comes back empty, not null.
              RepositoryHelper.GetSPDataObjectList(procedureName, inputMapper,
              delegate(SqlDataReader dataReader)
              {
                  ret.Add(SPAlertResponseServers.ReadDataReader(dataReader));
              } );

              return ret;
          } // end using
      } // end get

      #endregion extra partials for the SQL functions
    } // end type

} // end namespace
