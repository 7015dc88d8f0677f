// Stand-in for the Windows-only package System.ServiceModel.NetNamedPipe (NetNamedPipeBinding and
// NetNamedPipeSecurityMode). Each channel connects a System.IO.Pipes client to the pipe named from
// the address's path and keeps the connection until it is closed or aborted; each request carries
// the message, written with WCF's text encoder, as a length-prefixed frame; the reply comes back the
// same way.
using System.IO;
using System.IO.Pipes;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading.Tasks;

namespace System.ServiceModel
{
    public enum NetNamedPipeSecurityMode
    {
        /// <summary>
        /// This stub's enum has only None; the library's also has Transport.
        /// </summary>
        None
    }

    public class NetNamedPipeBinding : Binding
    {
        /// <summary>
        /// Messages are text SOAP 1.2 here, while the library's net.pipe binding encodes them in
        /// binary.
        /// </summary>
        internal static readonly MessageEncoder Encoder = new TextMessageEncodingBindingElement(MessageVersion.Soap12WSAddressing10, Encoding.UTF8).CreateMessageEncoderFactory().Encoder;

        /// <summary>
        /// The security mode is ignored in this stub; the library uses it to choose whether
        /// transport security is on.
        /// </summary>
        public NetNamedPipeBinding(NetNamedPipeSecurityMode securityMode)
        {
        }

        public override string Scheme => "net.pipe";

        public override BindingElementCollection CreateBindingElements()
        {
            return new BindingElementCollection { new PipeTransportBindingElement() };
        }

        /// <summary>net.pipe://localhost/a/b is served on the pipe named a.b.</summary>
        internal static string PipeName(Uri address)
        {
            // The library does not take the pipe name from the path; it looks up a generated name
            // that the service publishes for the address.
            return address.AbsolutePath.Trim('/').Replace('/', '.');
        }

        internal static void WriteFrame(Stream stream, Message message)
        {
            var body = new MemoryStream();
            Encoder.WriteMessage(message, body);
            stream.Write(BitConverter.GetBytes((int)body.Length));
            body.WriteTo(stream);
            stream.Flush();
        }

        /// <summary>Returns null when the other side has closed the pipe.</summary>
        internal static Message ReadFrame(Stream stream)
        {
            var length = new byte[4];
            if (stream.ReadAtLeast(length, 4, false) < 4)
            {
                return null;
            }
            var body = new byte[BitConverter.ToInt32(length)];
            stream.ReadExactly(body);
            return Encoder.ReadMessage(new MemoryStream(body), int.MaxValue);
        }
    }

    class PipeTransportBindingElement : TransportBindingElement
    {
        public override string Scheme => "net.pipe";

        public override BindingElement Clone() => new PipeTransportBindingElement();

        /// <summary>
        /// Only IRequestChannel is built here, while the library's binding builds duplex session
        /// channels.
        /// </summary>
        public override bool CanBuildChannelFactory<TChannel>(BindingContext context) => typeof(TChannel) == typeof(IRequestChannel);

        public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
        {
            return (IChannelFactory<TChannel>)new PipeChannelFactory();
        }
    }

    class PipeChannelFactory : ChannelFactoryBase<IRequestChannel>
    {
        protected override IRequestChannel OnCreateChannel(EndpointAddress address, Uri via) => new PipeRequestChannel(this, address, via);
        protected override void OnOpen(TimeSpan timeout) { }
        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state) => Task.CompletedTask;
        protected override void OnEndOpen(IAsyncResult result) { }
    }

    class PipeRequestChannel : ChannelBase, IRequestChannel
    {
        public PipeRequestChannel(ChannelManagerBase manager, EndpointAddress address, Uri via) : base(manager)
        {
            RemoteAddress = address;
            Via = via;
        }

        NamedPipeClientStream pipe;

        public EndpointAddress RemoteAddress { get; }
        public Uri Via { get; }

        public Message Request(Message message) => Request(message, DefaultSendTimeout);

        /// <summary>Connects on the first request and keeps the connection until Close or Abort.</summary>
        public Message Request(Message message, TimeSpan timeout)
        {
            if (pipe == null)
            {
                var connecting = new NamedPipeClientStream(".", NetNamedPipeBinding.PipeName(Via), PipeDirection.InOut);
                try
                {
                    connecting.Connect(0);
                }
                catch (Exception e) when (e is TimeoutException || e is IOException)
                {
                    connecting.Dispose();
                    throw new EndpointNotFoundException("There was no endpoint listening at " + Via + ".", e);
                }
                pipe = connecting;
            }
            NetNamedPipeBinding.WriteFrame(pipe, message);
            return NetNamedPipeBinding.ReadFrame(pipe) ?? throw new CommunicationException("The pipe was closed before a reply came.");
        }

        public IAsyncResult BeginRequest(Message message, AsyncCallback callback, object state) => BeginRequest(message, DefaultSendTimeout, callback, state);

        public IAsyncResult BeginRequest(Message message, TimeSpan timeout, AsyncCallback callback, object state)
        {
            var task = Task.Run(() => Request(message, timeout));
            task.ContinueWith(t => callback?.Invoke(t));
            return task;
        }

        public Message EndRequest(IAsyncResult result) => ((Task<Message>)result).GetAwaiter().GetResult();

        /// <summary>Close and Abort both end here.</summary>
        protected override void OnClosed()
        {
            pipe?.Dispose();
            base.OnClosed();
        }

        protected override void OnAbort() { }
        protected override void OnClose(TimeSpan timeout) { }
        protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state) => Task.CompletedTask;
        protected override void OnEndClose(IAsyncResult result) { }
        protected override void OnOpen(TimeSpan timeout) { }
        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state) => Task.CompletedTask;
        protected override void OnEndOpen(IAsyncResult result) { }
    }
}
