// Part of the reader stand-in (see ReaderStandIn.cs): the logical sources, their read points
// and their inventory settings.

using System.Collections.Generic;

namespace ReaderStandIn
{
    public partial class StandInReader
    {
        /// <summary>
        /// A logical source: the read points it holds and its settings by parameter id.
        /// </summary>
        private class Source
        {
            public readonly HashSet<string> ReadPoints = new HashSet<string>();
            public readonly Dictionary<int, int> Config = new Dictionary<int, int>();
        }

        private static readonly string[] ReadPointNames = { "Ant0", "Ant1", "Ant2", "Ant3" };

        // Parameter ids the library sets and reads, with the values a source starts with:
        // read cycle, observed and lost thresholds, Q, session, target, selected, ISO 18000-6B
        // DESB, dwell time, inventory counts, min Q, max Q, TID length, quiet time, NumMinQ,
        // select target, select action, select truncate.
        private static readonly int[,] ConfigDefaults =
        {
            { 0, 1 }, { 1, 0 }, { 2, 0 }, { 3, 4 }, { 4, 0 }, { 5, 0 }, { 6, 0 }, { 7, 0 },
            { 8, 0 }, { 10, 0 }, { 11, 0 }, { 12, 15 }, { 13, 12 }, { 15, 0 }, { 16, 0 },
            { 17, 0 }, { 18, 0 }, { 19, 0 }
        };

        private readonly Dictionary<string, Source> sources = new Dictionary<string, Source>();

        /// <summary>
        /// Source_N starts with read point AntN.
        /// </summary>
        private void InitSources()
        {
            for (int i = 0; i < 4; i++)
            {
                Source source = new Source();
                source.ReadPoints.Add(ReadPointNames[i]);
                for (int p = 0; p < ConfigDefaults.GetLength(0); p++)
                    source.Config[ConfigDefaults[p, 0]] = ConfigDefaults[p, 1];
                sources["Source_" + i] = source;
            }
        }

        /// <summary>
        /// Looks up the source a request names; null when the stand-in holds no such source.
        /// </summary>
        private Source FindSource(Request request)
        {
            Source source;
            sources.TryGetValue(request.String(Avp.SOURCE_NAME), out source);
            return source;
        }

        /// <summary>
        /// Adds a read point to the source a request names, or removes it.
        /// </summary>
        private short ChangeReadPoint(Request request, bool add)
        {
            Source source = FindSource(request);
            string readPoint = request.String(Avp.READPOINT_NAME);
            if (source == null)
                return Status.InvalidSourceName;
            if (System.Array.IndexOf(ReadPointNames, readPoint) < 0)
                return Status.BadReadPoint;
            if (add)
                source.ReadPoints.Add(readPoint);
            else
                source.ReadPoints.Remove(readPoint);
            return Status.OK;
        }

        private short CheckReadPointInSource(Request request, Reply reply, Connection connection)
        {
            string readPoint = request.String(Avp.READPOINT_NAME);
            Source source = FindSource(request);
            if (source == null)
                return Status.InvalidSourceName;
            if (System.Array.IndexOf(ReadPointNames, readPoint) < 0)
                return Status.BadReadPoint;
            reply.Short(Avp.BOOLEAN, (short)(source.ReadPoints.Contains(readPoint) ? 1 : 0));
            return Status.OK;
        }

        private short SetSourceConfig(Request request, Reply reply, Connection connection)
        {
            Source source = FindSource(request);
            int parameter = request.Int(Avp.CONFIGPARAMETER);
            int value = request.Int(Avp.CONFIGVALUE);
            if (source == null)
                return Status.InvalidSourceName;
            if (!source.Config.ContainsKey(parameter))
                return Status.BadParameterValue;
            source.Config[parameter] = value;
            return Status.OK;
        }

        private short GetSourceConfig(Request request, Reply reply, Connection connection)
        {
            Source source = FindSource(request);
            int parameter = request.Int(Avp.CONFIGPARAMETER);
            if (source == null)
                return Status.InvalidSourceName;
            if (!source.Config.ContainsKey(parameter))
                return Status.BadParameterValue;
            reply.Int(Avp.CONFIGVALUE, source.Config[parameter]);
            return Status.OK;
        }

        /// <summary>
        /// The stand-in keeps no inventoried flags, so resetting the session only checks the
        /// source.
        /// </summary>
        private short ResetSession(Request request, Reply reply, Connection connection)
        {
            return FindSource(request) == null ? Status.InvalidSourceName : Status.OK;
        }
    }
}
