/*
 * Wraps the Newtonsoft GraphQL serializer. It builds that serializer from the configured settings
 * plus the configured converters, then delegates every call to it. If request serialization or
 * response deserialization fails with IndexOutOfRangeException, or with a NullReferenceException
 * raised during converter lookup, it clears the converters, rebuilds the serializer and retries
 * once. GraphQl.Configuration must already be set by TryLoad before an instance is created. In
 * debug builds at log level All, responses are buffered and logged before they are parsed.
 */
using System.Diagnostics;
using GraphQL.Client.Abstractions.Websocket;
using GraphQL.Client.Serializer.Newtonsoft;
using IO = System.IO;
using System.Text;
using System;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Threading;
using GraphQL;
using Zaldenia.Core.GraphQl;
using Zaldenia.Core.GraphQl.Attributes;

namespace Zaldenia.Core.GraphQl.SAL
{
    /// <summary>
    /// Class provides custom Json serializer to deserealize websocket responces
    /// </summary>
    public class CustomGraphQLWebsocketJsonSerializer : IGraphQLWebsocketJsonSerializer
    {
        /// <summary>
        /// This substring is searched for in stack traces to tell whether a NullReferenceException
        /// came from converter matching.
        /// </summary>
        private const string ExMessage = "GetMatchingConverter";

        private NewtonsoftJsonSerializer Parent { get; set; }

        /// <summary>
        /// Only the constructor takes this per-instance lock.
        /// </summary>
        private object Locker { get; } = new();

        public CustomGraphQLWebsocketJsonSerializer()
        {
            lock (Locker)
                try {
                    CreateSerializer();
                } catch(Exception _) {
                    // Recovery clears any converters already added and builds again; a second
                    // failure escapes the constructor.
                    FixSerialisers();
                    CreateSerializer();
                }
        }

        private void CreateSerializer()
        {
            // Each call replaces Parent with a new serializer and appends every configured
            // converter to its settings.
            Parent = new(GraphQl.Configuration.GetSerializerSettings());

            var converters = GraphQl.Configuration.GetJsonConverters();
            foreach (var converter in converters)
                Parent.JsonSerializerSettings.Converters.Add(converter);
        }

        public virtual async Task<GraphQLResponse<TResponse>> DeserializeFromUtf8StreamAsync<TResponse>(
            IO.Stream stream, 
            CancellationToken cancellationToken)
        {
            try
            {
                if (Modules.IsDebug && GraphQl.Configuration?.LogLevel >= Common.GraphQlLogLevel.All)
                {
                    // The whole stream is read into a string and replaced by a MemoryStream over
                    // its UTF-8 bytes, so the parent reads the same content from the start.
                    var strLog = new IO.StreamReader(stream).ReadToEnd();
                    stream = new IO.MemoryStream(Encoding.UTF8.GetBytes(strLog));
                    GraphQl.Log($"[{GetType().Name}][Fetched response] -> \n{strLog}");
                }

                return await Parent.DeserializeFromUtf8StreamAsync<TResponse>(stream, cancellationToken);
            }
            catch(IndexOutOfRangeException ex) {
                FixSerialisers();
                // The retry runs once with the rebuilt serializer; any exception it throws
                // propagates.
                return await Parent.DeserializeFromUtf8StreamAsync<TResponse>(stream, cancellationToken);
            }
            catch(NullReferenceException ex) {
                // Only converter-lookup failures trigger a rebuild. Any other
                // NullReferenceException is rethrown with its original stack trace preserved.
                if (ex.StackTrace.Contains(ExMessage))
                {
                    FixSerialisers();
                    return await Parent.DeserializeFromUtf8StreamAsync<TResponse>(stream, cancellationToken);
                }
                else
                {
                    ExceptionDispatchInfo.Capture(ex).Throw();
                    throw;
                }
            }
        }

        public virtual async Task<WebsocketMessageWrapper> DeserializeToWebsocketResponseWrapperAsync(IO.Stream stream)
        {
            try
            { 
                return await Parent.DeserializeToWebsocketResponseWrapperAsync(stream);
            }
            catch(NullReferenceException _)
            {
                throw;
            }
        }

        public virtual byte[] SerializeToBytes(GraphQLWebSocketRequest request)
        {
            try
            {
                return Parent.SerializeToBytes(request);
            }
            catch (NullReferenceException _) {
                throw;
            }
        }

        public virtual string SerializeToString(GraphQL.GraphQLRequest request)
        {
            try
            {
                return Parent.SerializeToString(request);
            }
            catch(IndexOutOfRangeException ex)
            {
                FixSerialisers();
                // This uses the same single rebuild-and-retry as deserialization, for a request
                // that failed to serialize.
                return Parent.SerializeToString(request);
            }
            catch(NullReferenceException ex)
            {
                if (ex.StackTrace.Contains(ExMessage))
                {
                    FixSerialisers();
                    return Parent.SerializeToString(request);
                }
                else
                    throw;
            }
        }

        public GraphQLWebSocketResponse<TResponse> DeserializeToWebsocketResponse<TResponse>(byte[] bytes)
        {
            try
            {
                return Parent.DeserializeToWebsocketResponse<TResponse>(bytes);
            }
            catch (NullReferenceException _)
            {
                throw;
            }
        }

        /// <summary>
        /// Clears converters from the current serializer's settings, then CreateSerializer makes a
        /// new parent and adds the configured converters again.
        /// </summary>
        private void FixSerialisers()
        {
            Parent?.JsonSerializerSettings?.Converters?.Clear();
            CreateSerializer();
        }
    }
}
