using System;
using System.Collections.Generic;
using System.Data.SqlClient;


using BBS.TracerX;
using Melretro.SharePoint.DiagnosticManager.CoreServices.Service.Helpers;

/// <summary> SPAlertResponseMetrics
/// </summary>
namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Objects
{
    /// <summary>SPAlertResponseMetrics object - SPAlertResponseMetrics
    /// </summary>

    [Serializable]
    public class SPAlertResponseMetrics : SPDataObject
    {
      // Sql Field Name	Display Text	PROPERTY NAME	Type/Length/Null	default
      // p_AddSPAlertResponseMetrics		SP # p_AddSPAlertResponseMetrics
      // p_GetSPAlertResponseMetrics_byResponseID		SP # p_GetSPAlertResponseMetrics_byResponseID
      // OK - DONE	ResponseID	ResponseID	INT	0
      // OK - DONE	Metric	Metric	INT	0
      /// <summary>
      /// The metrics the default alert response rules name (MetricInit.Init_DefaultAlertResponses).
      /// This version measures a page's load from the service only, so the local page load rule
      /// takes the load time and the remote one the page's availability, the other page load
      /// metric; the eight component analysis names stand for the component analysis metrics.
      /// </summary>
      public const int PageLoadTime_Local = CoreGlobals.Metric_PageLoadTime;
      public const int PageLoadTime_Remote = CoreGlobals.Metric_PageUnavailable;
      public const int PageComponentsWebTotalSizeOfBytes = CoreGlobals.Metric_PageDetailLoadTime;
      public const int PageComponentsWebServerSideProcessingTimeBuff = CoreGlobals.Metric_PageDetailWebControlLoadTime;
      public const int PageComponentsWebDNSLookupTimeBuff = CoreGlobals.Metric_PageDetailWebPartLoadTime;
      public const int PageComponentsWebHTTPLoadTimeBuff = CoreGlobals.Metric_PageDetailHTMLControlLoadTime;
      public const int PageComponentsWebServerTimeToFirstByteBuff = CoreGlobals.Metric_PageDetailLoadFailed;
      public const int PageComponentsWebHTTPRequestCount = CoreGlobals.Metric_PageDetailWebPartMissing;
      public const int PageComponentsWebImageFileCount = CoreGlobals.Metric_PageDetailWebPartError;
      public const int PageComponentsWebJavaScriptTimeBuff = CoreGlobals.Metric_PageDetailAAMissing;

      public int ResponseID;
      public int Metric;
      
      public SPAlertResponseMetrics()
      { ;
      } // end constructor
      
      /// <summary>
      /// Leaves ResponseID at 0, so the caller must set it before calling the add method.
      /// </summary>
      public SPAlertResponseMetrics(int m)
      {
          this.Metric = m;
      } // end constructor
      
      public SPAlertResponseMetrics(SPAlertResponseMetrics response)
      {
          this.ResponseID = response.ResponseID;
          this.Metric = response.Metric;
      } // end constructor

      /// <summary>
      /// Lets a plain metric number be used where a record is expected; ResponseID stays 0, e.g. 12
      /// becomes a record with Metric 12 and ResponseID 0.
      /// </summary>
      public static implicit operator SPAlertResponseMetrics(int metric)
      {
            return new SPAlertResponseMetrics(metric);
      }

      /// <summary>
      /// Gives back only Metric and drops ResponseID. A null record throws NullReferenceException
      /// here.
      /// </summary>
      public static implicit operator int( SPAlertResponseMetrics m )
      {
          return m.Metric;
      }
      
      public static SPAlertResponseMetrics ReadDataReader(SqlDataReader dataReader)
      {
          SPAlertResponseMetrics obj = new SPAlertResponseMetrics();
          // The direct cast throws if the column is DBNull, not an int, or missing from the
          // result.
          obj.ResponseID = (int)dataReader["ResponseID"];
          obj.Metric = (int)dataReader["Metric"];
          
          return obj;
      } // end readdatareader

      /// <summary>Load the parameters for the stored procedure: p_AddSPAlertResponseMetrics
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
                  case "@Metric":
                      parameter.Value = Metric;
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
              // Logs every parameter after its value has been decided, including the placeholders.
              logX.DebugFormat("{0} = {1}", parameter.ParameterName, parameter.Value);
           }
      } // end load insert parms

      #region extra partials for the SQL functions

      public SPAlertResponseMetrics AddSPAlertResponseMetric()
      {
          using (logX.DebugCall())
          {
              RepositoryHelper.RunStandardInsert("p_AddSPAlertResponseMetrics", this);
              // Returns the same instance so calls can be chained.
              return this;
          }
      } // end add
	  
      /// <summary>Get the attached data for this configuration item using the stored procedure: p_GetSPAlertResponseMetrics_byResponseID
      /// </summary>
      public static List<SPAlertResponseMetrics> GetSPAlertResponseMetrics_byResponseID(int ResponseID)
      {
          InputParamsMapper inputMapper = null;
          using (logX.DebugCall())
          {
              List<SPAlertResponseMetrics> ret = new List<SPAlertResponseMetrics>();
              String procedureName = "p_GetSPAlertResponseMetrics_byResponseID";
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
                  ret.Add(SPAlertResponseMetrics.ReadDataReader(dataReader));
              } );

              return ret;
          } // end using
      } // end get

      #endregion extra partials for the SQL functions
    } // end type

} // end namespace
