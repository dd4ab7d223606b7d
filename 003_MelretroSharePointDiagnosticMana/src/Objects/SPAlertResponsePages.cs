using System;
using System.Collections.Generic;
using System.Data.SqlClient;


using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

/// <summary> SPAlertResponsePages
/// </summary>
namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>SPAlertResponsePages object - SPAlertResponsePages
    /// </summary>

    [Serializable]
    public class SPAlertResponsePages : SPDataObject
    {
      // Sql Field Name	Display Text	PROPERTY NAME	Type/Length/Null	default
      // p_AddSPAlertResponsePages		SP # p_AddSPAlertResponsePages
      // p_GetSPAlertResponsePages_byResponseID		SP # p_GetSPAlertResponsePages_byResponseID
      // OK - DONE	Page	SPPageID	INT	0
      // OK - DONE	ResponseID	ResponseID	INT	0

      public int ResponseID;
      /// <summary>
      /// Maps to the SPPageID column and parameter, not Page, so a rename must change the reader
      /// and the switch together.
      /// </summary>
      public int SPPageID;
      
      public SPAlertResponsePages()
      { ;
      } // end constructor

      /// <summary>
      /// Leaves ResponseID at 0, so the caller must set it before calling the add method.
      /// </summary>
      public SPAlertResponsePages(int page)
      {
          this.SPPageID = page;
      } // end constructor

      public SPAlertResponsePages(SPAlertResponsePages response)
      {
          this.ResponseID = response.ResponseID;
          this.SPPageID = response.SPPageID;
      } // end constructor

      /// <summary>
      /// Lets a plain page id be used where a record is expected; ResponseID stays 0, e.g. 3
      /// becomes a record with SPPageID 3 and ResponseID 0.
      /// </summary>
      public static implicit operator SPAlertResponsePages(int page)
      {
          return new SPAlertResponsePages(page);
      }

      /// <summary>
      /// Gives back only SPPageID. A null record throws NullReferenceException here.
      /// </summary>
      public static implicit operator int(SPAlertResponsePages p)
      {
          return p.SPPageID;
      }

      public static SPAlertResponsePages ReadDataReader(SqlDataReader dataReader)
      {
          SPAlertResponsePages obj = new SPAlertResponsePages();
          obj.ResponseID = (int)dataReader["ResponseID"];
          // The direct cast throws if the column is DBNull, not an int, or missing from the
          // result.
          obj.SPPageID = (int)dataReader["SPPageID"];

          return obj;
      } // end readdatareader

      /// <summary>Load the parameters for the stored procedure: p_AddSPAlertResponsePages
      /// </summary>
      public override void LogLoadInsertParms(SqlParameter[] parameters, Logger logX)
      {
          foreach (SqlParameter parameter in parameters)
          {
              switch (parameter.ParameterName)
              {
                  // The return value is an output of the procedure, so nothing is assigned to it.
                  case "@RETURN_VALUE":
                      break;
                  case "@ResponseID":
                      parameter.Value = ResponseID;
                      break;
                  case "@SPPageID":
                      parameter.Value = SPPageID;
                      break;
                  // Any parameter the procedure adds that this class does not know gets a
                  // placeholder value, null or an empty string, and its name is logged.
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

      public SPAlertResponsePages AddSPAlertResponsePage()
      {
          using (logX.DebugCall())
          {
              RepositoryHelper.RunStandardInsert("p_AddSPAlertResponsePages", this);
              // Returns the same instance so calls can be chained.
              return this;
          }
      } // end add
	  
      /// <summary>Get the attached data for this configuration item using the stored procedure: p_GetSPAlertResponsePages_byResponseID
      /// </summary>
      public static List<SPAlertResponsePages> GetSPAlertResponsePages_byResponseID(int ResponseID)
      {
          InputParamsMapper inputMapper = null;
          using (logX.DebugCall())
          {
              List<SPAlertResponsePages> ret = new List<SPAlertResponsePages>();
              String procedureName = "p_GetSPAlertResponsePages_byResponseID";
              if (inputMapper == null)
              { // add parameters to the proc here
                  // Assumes the response id parameter sits at index 1, right after the return
                  // value.
                  inputMapper = delegate(SqlParameter[] parameters, Logger log)
                  {
                      logX.DebugFormat("ResponseID = {0}", (object)ResponseID);
                      parameters[1].Value = ResponseID;
                  };
              }

              // If no rows match, the list comes back empty, not null.
              RepositoryHelper.GetSPDataObjectList(procedureName, inputMapper,
              delegate(SqlDataReader dataReader)
              {
                  ret.Add(SPAlertResponsePages.ReadDataReader(dataReader));
              } );

              return ret;
          } // end using
      } // end get

      #endregion extra partials for the SQL functions
    } // end type

} // end namespace
