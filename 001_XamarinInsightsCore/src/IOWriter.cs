/*
 * Writes strings to files as UTF-8, gzipped when requested and supported, with a separate lock per
 * file name so writers of one file take turns while different files are written in parallel. An
 * access-denied write is dropped. A missing directory is reported through
 * Core.EmitInternalException with the parent path and its platform details. Any other failure is
 * rethrown, wrapped with the disk paths. WebPostFailed carries a server response text for callers.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO.Compression;
using Xamarin.InsightsCore.States;
using CompressionMode = Xamarin.InsightsCore.States.CompressionMode;

namespace Xamarin.InsightsCore
{
    class WebPostFailed : Exception
    {
        public readonly string Response;
        public WebPostFailed(string response) : base() { Response = response; }
    }

    static class IOWriter
    {
        /// <summary>
        /// Maps each file name ever written to its lock object; entries are added under fnLocksLock
        /// and kept for the life of the process.
        /// </summary>
        static IDictionary<string, object> fnLocks = new Dictionary<string, object>();
        static readonly object fnLocksLock = new object();

        public static void WriteDiskImage(string fileName, string stringToWrite, 
            CompressionMode compressionMode = CompressionMode.Uncompressed)
        {
            var compressionType = CompressionType.Uncompressed;
            try
            {
                object fnLock;
                lock (fnLocksLock)
                {
                    if (!fnLocks.TryGetValue(fileName, out fnLock))
                    {
                        fnLock = new object();
                        fnLocks[fileName] = fnLock;
                    }
                }

                // The per-file lock spans both the open and the write, and FileShare.None keeps
                // other handles out while the file is truncated and refilled.
                lock (fnLock)
                {
                    // Only UntilFail together with platform support selects GZip; Uncompressed, or
                    // no support, writes plain bytes.
                    if (compressionMode == CompressionMode.UntilFail && Device.platformServices.Compression.CompressionSupported)
                        compressionType = CompressionType.GZip;

                    using (var fs = File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                        WriteStringToStream(fs, stringToWrite, compressionType);
                }
            }
            catch (UnauthorizedAccessException)
            {
                /* Unsupported. Probably a cross-platform thing. */
                return;
            }
            catch (DirectoryNotFoundException e)
            {
                // The parent directory is rebuilt from the path for the diagnostic. For
                // "/data/app/j.json" the pieces are "", data, app and j.json, giving "/data/app".
                var splits = fileName.Split('/');

                var path = String.Join("/", splits.Take(splits.Count() - 1));

                // The error is reported but not rethrown, so the caller continues as if the write
                // had happened.
                Device.Core.EmitInternalException(new Exception("DirectoryNotFoundException in WriteDiskImage" + Environment.NewLine + 
                    "Disk Paths.Insights: " + Insights.ApplicationInformation.DiskPathsInitialized + Environment.NewLine + 
                    "DataPath: '" + Insights.ApplicationInformation.DataPath + "'" + Environment.NewLine + 
                    "CachePath: '" + Insights.ApplicationInformation.CachePath + "'" + Environment.NewLine + 
                    "CarefulFileName: '" + fileName + "'" + Environment.NewLine + 
                    "JoinedDir: '" + path + "'" + Environment.NewLine + 
                    "Directory Access: " + Device.platformServices.FileIO.DirectoryDetail(path), e));
            }
            catch (Exception e)
            {
                throw new Exception("!!!!!!! UNHANDLED EXCEPTION LOGGING TO DISK IN IOWriter. Exception: " + e.GetAllMessages() + " || " +
                    "Disk Paths.Insights: " + Insights.ApplicationInformation.DiskPathsInitialized + Environment.NewLine +
                    "DataPath: '" + Insights.ApplicationInformation.DataPath + "'" + Environment.NewLine +
                    "CachePath: '" + Insights.ApplicationInformation.CachePath + "'", e);
            }
        }

        /// <summary>
        /// Delegates to the platform services; what happens for a missing file is up to them.
        /// </summary>
        internal static void DeleteFile(string fileName)
        {
            Device.platformServices.DeleteFile(fileName);
        }

        /// <summary>
        /// Null content is written as an empty string.
        /// </summary>
        internal static void WriteStringToStream(Stream stream, string content, CompressionType compressionType)
        {
            var buffer = Encoding.UTF8.GetBytes(content != null ? content : "");
            WriteByteArrayToStream(stream, buffer, compressionType);
        }

        internal static void WriteByteArrayToStream(Stream stream, byte[] content, CompressionType compressionType)
        {
            // The GZipStream is made without leaveOpen, so disposing it writes the compressed
            // trailer and also closes the caller's stream; a plain stream is only flushed.
            var gzipStream = compressionType == CompressionType.GZip ? new GZipStream(stream, System.IO.Compression.CompressionMode.Compress) : null;

            Stream writerStream = gzipStream ?? stream;

            writerStream.Write(content, 0, content.Length);
            writerStream.Flush();

            if (gzipStream != null)
                gzipStream.Dispose();
        }
    }
}
