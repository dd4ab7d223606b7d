/*
 * Holds one stream and returns it seeked back to its start, so the same data can be read again
 * from the beginning.
 */
using System;
using System.Drawing.Drawing2D;
using System.IO;
namespace DravoTec.WinForms.Annotation
{
	[Serializable()]
	internal class StreamRewinder
	{
	    internal Stream Source;

        public StreamRewinder(Stream source)
        {
            Source = source;
        }

        public Stream RewindStream()
        {
            // A null source is returned as null without seeking.
            if (Source != null)
            {
                Source.Seek(0L, SeekOrigin.Begin);
            }
            return Source;
        }
    }
}
