/*
 * Reads chunk metadata rows whose time range overlaps a requested window and turns each row into a
 * SimpleChunk bound to the given cache manager, without fetching any content bytes. The single
 * method builds the query, opens a connection with the retry strategy, binds the two range
 * parameters and maps each row. Any exception is logged, and the chunks collected up to that point
 * are returned.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using DaldaVia.Common;
using DaldaVia.Common.Database;
using DaldaVia.SignalProcessing.Cache;

namespace DaldaVia.SignalStorage
{
    /// <summary>
    /// A simple loader that is capable of loading <see cref="SimpleChunk"/> objects.
    /// </summary>
    public static class SimpleChunkLoader
    {
        /// <summary>
        /// Never throws: on any failure the returned list holds only the rows read before the
        /// error, possibly none.
        /// </summary>
        internal static List<SimpleChunk> GetChunksViaADONet(Func<DbConnection> connectionFactory, string connectionString, string schema, RetryStrategy strategy, DateTime beginTime, DateTime endTime, SignalCacheManager manager)
        {
            List<SimpleChunk> chunks = new List<SimpleChunk>();
            try
            {
                string query;
                // With no schema the table name stays unqualified, so the database resolves it in
                // the connection's default schema.
                if (string.IsNullOrEmpty(schema))
                {
                    // Overlap test with inclusive bounds: a chunk from 08:00 to 09:00 matches the
                    // range 08:30 to 10:00 because 08:00 <= 10:00 and 09:00 >= 08:30; a chunk
                    // ending exactly at the range start also matches.
                    query = "SELECT SYS_ChunkUuid, SYS_BeginTime, SYS_EndTime, Relation_SYS_Device, Relation_SYS_Entity, SYS_Content" +
                            " FROM SYS_Chunk c" +
                            " WHERE SYS_BeginTime <= @RangeEndTime AND SYS_EndTime >= @RangeBeginTime";
                }
                else
                {
                    // The schema is bracketed with each "]" doubled, so a name like a]b becomes
                    // [a]]b] and cannot close the identifier early.
                    query = "SELECT SYS_ChunkUuid, SYS_BeginTime, SYS_EndTime, Relation_SYS_Device, Relation_SYS_Entity, SYS_Content" +
                            " FROM [" + schema.Replace("]", "]]") + "].SYS_Chunk c" +
                            " WHERE SYS_BeginTime <= @RangeEndTime AND SYS_EndTime >= @RangeBeginTime";
                }
                using (var connection = connectionFactory())
                {
                    // The connection string is assigned here, before opening, rather than by the
                    // factory.
                    connection.ConnectionString = connectionString;
                    connection.OpenWithRetry(strategy);
                    try
                    {
                        using (DbCommand cmd = connection.CreateCommand())
                        {
                        cmd.CommandText = query;
                        cmd.CommandType = CommandType.Text;
                        var param = cmd.CreateParameter();
                        param.ParameterName = "@RangeBeginTime";
                        param.Value = beginTime;
                        param.DbType = DbType.DateTime;
                        cmd.Parameters.Add(param);
                        param = cmd.CreateParameter();
                        param.ParameterName = "@RangeEndTime";
                        param.DbType = DbType.DateTime;
                        param.Value = endTime;
                        cmd.Parameters.Add(param);
                        using (var rd = cmd.ExecuteReaderWithRetry(strategy))
                        {
                            // Column positions are looked up once by name, so the loop reads by
                            // ordinal and does not depend on the order of the select list.
                            var chunkUuidEx = rd.GetOrdinal("SYS_ChunkUuid");
                            var chunkBeginTimeEx = rd.GetOrdinal("SYS_BeginTime");
                            var chunkEndTimeEx = rd.GetOrdinal("SYS_EndTime");
                            var chunkDeviceEx = rd.GetOrdinal("Relation_SYS_Device");
                            var chunkEntityEx = rd.GetOrdinal("Relation_SYS_Entity");
                            var chunkContentEx = rd.GetOrdinal("SYS_Content");
                            while (rd.Read())
                            {
                                // Only metadata is kept; SYS_Content supplies the blob name stored
                                // as ContentUuid, and the bytes are loaded later when
                                // NotifyWhenAvailable triggers a load.
                                chunks.Add(new SimpleChunk(manager)
                                {
                                    BeginTime = rd.GetDateTime(chunkBeginTimeEx),
                                    ContentUuid = rd.GetGuid(chunkContentEx),
                                    DeviceUuid = rd.GetGuid(chunkDeviceEx),
                                    EndTime = rd.GetDateTime(chunkEndTimeEx),
                                    EntityUuid = rd.GetGuid(chunkEntityEx)
                                });
                            }
                        }
                        }
                    }
                    finally
                    {
                        // Close and Dispose run even when the command or the reader fails.
                        connection.Close();
                        connection.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Write(LogLevel.Error, e, "Could not load signal chunks.");
            }
            return chunks;
        }
    }
}
