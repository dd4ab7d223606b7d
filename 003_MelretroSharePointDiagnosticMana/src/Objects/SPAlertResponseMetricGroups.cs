using System;
using System.Collections.Generic;
using System.Data.SqlClient;


using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

/// <summary> SPAlertResponseMetricGroups
/// </summary>
namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>SPAlertResponseMetricGroups object - SPAlertResponseMetricGroups
    /// </summary>

    [Serializable]
    public class SPAlertResponseMetricGroups : SPDataObject
    {
      // Sql Field Name	Display Text	PROPERTY NAME	Type/Length/Null	default
      // p_AddSPAlertResponseMetricGroups		SP # p_AddSPAlertResponseMetricGroups
      // p_GetSPAlertResponseMetricGroups_byResponseID		SP # p_GetSPAlertResponseMetricGroups_byResponseID
      // OK - DONE	ResponseID	ResponseID	INT	0
      // OK - DONE	MetricGroup	MetricGroup	INT	0
      /// <summary>The groups the default alert response rules name (MetricInit.Init_DefaultAlertResponses).</summary>
      public const int ServerPerformanceMetrics = CoreGlobals.Metric_Group_Server;
      public const int ContentSummaryMetrics = CoreGlobals.Metric_Group_ContentSummary;

      public int ResponseID;
      /// <summary>
      /// Identifies which metric group this row links to the response; it is what the int
      /// conversions read and write.
      /// </summary>
      public int MetricGroup;
      
      public SPAlertResponseMetricGroups()
      { ;
      } // end constructor
      
      /// <summary>
      /// Leaves ResponseID at 0, so the caller must set it before calling the add method.
      /// </summary>
      public SPAlertResponseMetricGroups(int Group)
      {
          this.MetricGroup = Group;
      } // end constructor
      
      /// <summary>
      /// Copies both key fields into a new object, so later changes to one don't show in the other.
      /// </summary>
      public SPAlertResponseMetricGroups(SPAlertResponseMetricGroups response)
      {
          this.ResponseID = response.ResponseID;
          this.MetricGroup = response.MetricGroup;
      } // end constructor

      /// <summary>
      /// Lets a plain group number be used where a record is expected; ResponseID stays 0, e.g. 7
      /// becomes a record with MetricGroup 7 and ResponseID 0.
      /// </summary>
      public static implicit operator SPAlertResponseMetricGroups(int group)
      {
            return new SPAlertResponseMetricGroups(group);
      }

      /// <summary>
      /// Gives back only MetricGroup and drops ResponseID. A null record throws
      /// NullReferenceException here.
      /// </summary>
      public static implicit operator int( SPAlertResponseMetricGroups mg )
      {
          return mg.MetricGroup;
      }
      
      public static SPAlertResponseMetricGroups ReadDataReader(SqlDataReader dataReader)
      {
          SPAlertResponseMetricGroups obj = new SPAlertResponseMetricGroups();
          // The direct cast throws InvalidCastException if the column is DBNull or not an int. It
          // throws IndexOutOfRangeException if the column is missing from the result.
          obj.ResponseID = (int)dataReader["ResponseID"];
          obj.MetricGroup = (int)dataReader["MetricGroup"];
          
          return obj;
      } // end readdatareader

      /// <summary>Load the parameters for the stored procedure: p_AddSPAlertResponseMetricGroups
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
                  case "@MetricGroup":
                      parameter.Value = MetricGroup;
                      break;
                  // Any parameter the procedure adds that this class does not know gets a
                  // placeholder value, null or an empty string, instead of failing the call. The
                  // log line records the name so the mismatch can be found.
                  default:
                      logX.Info("Unknown SQLInput Parameter Name: " + parameter.ParameterName);
                      if (parameter.IsNullable)
                      { parameter.Value = null; }
                      else
                      { parameter.Value = ""; }
                      break;
              }
              // Logs every parameter, including the placeholders set just above, after its value
              // has been decided.
              logX.DebugFormat("{0} = {1}", parameter.ParameterName, parameter.Value);
           }
      } // end load insert parms

      #region extra partials for the SQL functions

      public SPAlertResponseMetricGroups AddSPAlertResponseMetricGroup()
      {
          using (logX.DebugCall())
          {
              // The procedure's parameters are filled by LogLoadInsertParms.
              RepositoryHelper.RunStandardInsert("p_AddSPAlertResponseMetricGroups", this);
              // Returns the same instance so calls can be chained.
              return this;
          }
      } // end add
	  
      /// <summary>Get the attached data for this configuration item using the stored procedure: p_GetSPAlertResponseMetricGroups_byResponseID
      /// </summary>
      public static List<SPAlertResponseMetricGroups> GetSPAlertResponseMetricGroups_byResponseID(int ResponseID)
      {
          InputParamsMapper inputMapper = null;
          using (logX.DebugCall())
          {
              List<SPAlertResponseMetricGroups> ret = new List<SPAlertResponseMetricGroups>();
              String procedureName = "p_GetSPAlertResponseMetricGroups_byResponseID";
              if (inputMapper == null)
              { // add parameters to the proc here
                  // Assumes the parameter array lists the return value first and the response id
                  // at index 1. A different order in the procedure would bind the id to the wrong
                  // parameter.
                  inputMapper = delegate(SqlParameter[] parameters, Logger log)
                  {
                      logX.DebugFormat("ResponseID = {0}", (object)ResponseID);
                      parameters[1].Value = ResponseID;
                  };
              }

              // The list is filled row by row through the callback. If no rows match, the list
              // comes back empty, not null.
              RepositoryHelper.GetSPDataObjectList(procedureName, inputMapper,
              delegate(SqlDataReader dataReader)
              {
                  ret.Add(SPAlertResponseMetricGroups.ReadDataReader(dataReader));
              } );

              return ret;
          } // end using
      } // end get

      #endregion extra partials for the SQL functions
    } // end type

} // end namespace
