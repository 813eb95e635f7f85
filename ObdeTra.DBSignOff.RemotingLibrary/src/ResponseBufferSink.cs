using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;

namespace ObdeTra.DBSignOff.RemotingLibrary
{
    /// <summary>
    /// Reads each HTTP response to its end and closes it, so its connection goes back to the
    /// pool: Mono's formatter leaves the response stream open, and after two open responses
    /// every further call waits for a free connection until it times out.
    /// </summary>
    internal class ResponseBufferSinkProvider : IClientChannelSinkProvider
    {
        private IClientChannelSinkProvider next;

        /// <summary>
        /// The client side of an HTTP channel: the binary formatter, then this sink.
        /// </summary>
        public static IClientChannelSinkProvider CreateHttpClientSinks()
        {
            BinaryClientFormatterSinkProvider formatter = new BinaryClientFormatterSinkProvider();
            formatter.Next = new ResponseBufferSinkProvider();
            return formatter;
        }

        public IClientChannelSinkProvider Next
        {
            get { return this.next; }
            set { this.next = value; }
        }

        public IClientChannelSink CreateSink(IChannelSender channel, string url, object remoteChannelData)
        {
            return new ResponseBufferSink(this.next.CreateSink(channel, url, remoteChannelData));
        }
    }

    internal class ResponseBufferSink : BaseChannelObjectWithProperties, IClientChannelSink
    {
        private IClientChannelSink nextSink;

        public ResponseBufferSink(IClientChannelSink nextSink)
        {
            this.nextSink = nextSink;
        }

        public IClientChannelSink NextChannelSink
        {
            get { return this.nextSink; }
        }

        public void ProcessMessage(IMessage msg, ITransportHeaders requestHeaders, Stream requestStream, out ITransportHeaders responseHeaders, out Stream responseStream)
        {
            Stream response;
            this.nextSink.ProcessMessage(msg, requestHeaders, requestStream, out responseHeaders, out response);
            responseStream = new MemoryStream();
            response.CopyTo(responseStream);
            response.Close();
            responseStream.Position = 0;
        }

        public void AsyncProcessRequest(IClientChannelSinkStack sinkStack, IMessage msg, ITransportHeaders headers, Stream stream)
        {
            this.nextSink.AsyncProcessRequest(sinkStack, msg, headers, stream);
        }

        public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack, object state, ITransportHeaders headers, Stream stream)
        {
            sinkStack.AsyncProcessResponse(headers, stream);
        }

        public Stream GetRequestStream(IMessage msg, ITransportHeaders headers)
        {
            return this.nextSink.GetRequestStream(msg, headers);
        }
    }
}
