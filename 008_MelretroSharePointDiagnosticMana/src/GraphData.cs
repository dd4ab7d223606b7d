/*
 * Keeps a rolling window of recent CPU, memory and IIS request samples for a chart, together with
 * the largest value in each series. The three lists grow together, one entry per sample, and are
 * capped near maxSize by dropping the oldest entries. AddItem appends a real sample and rescans
 * each list for its maximum, AddEmptyDataPoints appends zero placeholders without touching the
 * maxima, and ResetAll empties everything.
 */
using System;
using System.Collections.Generic;

namespace Melretro.SharePoint.DiagnosticManager.ManagementConsole
{
    class GraphData
    {
        public const double Chart_AutoMinValue = -1.7976931348623157E+308;
        public const double Chart_AutoMaxValue = -1.79769313486231E+308;

        public List<float> CpuUsage = new List<float>( );
        public List<float> MemoryUsage = new List<float>( );
        public List<int> IIS_requestsPerSecond = new List<int>();

        public float maxOS_CpuUsage = 0;
        public float maxOS_MemoryUsage = 0;
        public int maxIIS_requestsPerSecond = 0;

        /// <summary>
        /// Window length; the constructor overwrites this default of 40.
        /// </summary>
        public int maxSize = 40;

        public GraphData( int maxDataPoints )
        {
            maxSize = maxDataPoints;
        }
        public void AddItem( float cpuUsage, float memoryUsage, int requestsPerSecond, int requestsPerSecondAverage )
        {
            // Trimming is keyed off the request list's count and happens only when that count
            // equals maxSize exactly, and all three lists shift together. Example: maxSize 3 with
            // [a,b,c] becomes [b,c,d] after adding d.
            if( IIS_requestsPerSecond.Count == maxSize )
            {
                IIS_requestsPerSecond.RemoveAt( 0 );

                CpuUsage.RemoveAt( 0 );
                MemoryUsage.RemoveAt( 0 );
            }
            CpuUsage.Add( cpuUsage );
            // Each maximum is rebuilt from 0 by a full scan, so a series holding only negative
            // values reports 0.
            maxOS_CpuUsage = 0;
            for( int i = 0; i < CpuUsage.Count; i++ )
            {
                maxOS_CpuUsage = Math.Max( maxOS_CpuUsage, CpuUsage[ i ] );
            }

            MemoryUsage.Add( memoryUsage );
            maxOS_MemoryUsage = 0;
            for( int i = 0; i < MemoryUsage.Count; i++ )
            {
                maxOS_MemoryUsage = Math.Max( maxOS_MemoryUsage, MemoryUsage[ i ] );
            }

            // A zero request rate falls back to the supplied average: (0, 12) stores 12 and (7,
            // 12) stores 7.
            int rps = requestsPerSecond == 0 ? requestsPerSecondAverage : requestsPerSecond;
            IIS_requestsPerSecond.Add( rps );
            maxIIS_requestsPerSecond = 0;
            for( int i = 0; i < IIS_requestsPerSecond.Count; i++ )
            {
                maxIIS_requestsPerSecond = Math.Max( maxIIS_requestsPerSecond, IIS_requestsPerSecond[ i ] );
            }
        }
        public void AddEmptyDataPoints( int countDetails )
        {
            // an interval can create multiple data points... so the amount of data points we 
            // would add would cause the rolling to chop some of the real data off and drawn it
            // looking like it has skipped a second... so chop the oldest data off the list to make
            // room for the data points that are about to be added
            if( IIS_requestsPerSecond.Count + countDetails > maxSize )
            {
                // When the new points would overflow, countDetails entries are removed from each
                // list, not just the excess. Example: maxSize 40 with 38 stored and 5 incoming
                // removes 5 to leave 33, then adds 5 for 38.
                for( int i = 0; i < countDetails; i++ )
                {
                    if( IIS_requestsPerSecond.Count != 0 )
                    {
                        IIS_requestsPerSecond.RemoveAt( 0 );
                    }
                    if( CpuUsage.Count != 0 )
                    {
                        CpuUsage.RemoveAt( 0 );
                    }
                    if( MemoryUsage.Count != 0 )
                    {
                        MemoryUsage.RemoveAt( 0 );
                    }
                }
            }
            // Zero placeholders are appended to all three lists without recomputing the maxima.
            for( int i = 0; i < countDetails; i++ )
            {
                IIS_requestsPerSecond.Add( 0 );
                CpuUsage.Add( 0 );
                MemoryUsage.Add( 0 );
            }
        }
        public void ResetAll( )
        {
            IIS_requestsPerSecond.Clear( );
            CpuUsage.Clear( );
            MemoryUsage.Clear( );
            maxOS_CpuUsage = 0;
            maxOS_MemoryUsage = 0;
            maxIIS_requestsPerSecond = 0;
        }
    }
}
