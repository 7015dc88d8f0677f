// Stand-in for the server half of a WCF net.pipe service host, for the stand-in services: accepts
// connections on the pipe named from the address and hands each request to an object implementing a
// [ServiceContract] interface, the operation taken from the last segment of the Action header.
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace System.ServiceModel
{
    public class NetNamedPipeHost : IDisposable
    {
        /// <summary>
        /// Parameters and results are always read and written in this namespace, while WCF uses the
        /// namespace the contract declares.
        /// </summary>
        const string Ns = "http://tempuri.org/";
        readonly object service;
        readonly Type contract;
        readonly string pipeName;
        readonly CancellationTokenSource stop = new CancellationTokenSource();
        NamedPipeServerStream listening;
        int connections;

        public NetNamedPipeHost(object service, Type contract, string address)
        {
            this.service = service;
            this.contract = contract;
            pipeName = NetNamedPipeBinding.PipeName(new Uri(address));
        }

        /// <summary>Listens from the moment it returns, until Dispose.</summary>
        public void Open()
        {
            listening = Listen();
            Task.Run(Accept);
        }

        NamedPipeServerStream Listen() => new NamedPipeServerStream(pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);

        async Task Accept()
        {
            while (true)
            {
                NamedPipeServerStream connected = listening;
                try
                {
                    await connected.WaitForConnectionAsync(stop.Token);
                }
                catch (Exception) when (stop.IsCancellationRequested)
                {
                    return;
                }
                lock (stop)
                {
                    if (stop.IsCancellationRequested)
                    {
                        return;
                    }
                    listening = Listen();
                }
                _ = Task.Run(() => Serve(connected));
            }
        }

        /// <summary>Connections that a client has not yet closed.</summary>
        public int Connections => connections;

        /// <summary>Serves each request on the connection until the client closes its channel.</summary>
        void Serve(NamedPipeServerStream pipe)
        {
            Interlocked.Increment(ref connections);
            using (pipe)
            {
                Message request;
                while ((request = NetNamedPipeBinding.ReadFrame(pipe)) != null)
                {
                    NetNamedPipeBinding.WriteFrame(pipe, Dispatch(request));
                }
            }
            Interlocked.Decrement(ref connections);
        }

        Message Dispatch(Message request)
        {
            string action = request.Headers.Action;
            // The method is chosen by name from the Action's last segment, while WCF matches the
            // Action declared for each operation.
            string op = action.Substring(action.LastIndexOf('/') + 1);
            Message reply;
            try
            {
                MethodInfo method = contract.GetMethod(op) ?? throw new InvalidOperationException("Unknown operation " + op);
                XmlDictionaryReader body = request.GetReaderAtBodyContents();
                body.ReadStartElement();
                ParameterInfo[] parameters = method.GetParameters();
                var args = new object[parameters.Length];
                for (int i = 0; i < args.Length; i++)
                {
                    args[i] = new DataContractSerializer(parameters[i].ParameterType, parameters[i].Name, Ns).ReadObject(body);
                }
                // Each call is printed to the console, which a WCF service host does not do.
                Console.WriteLine(op + "(" + string.Join(", ", args) + ")");
                object result;
                try
                {
                    result = method.Invoke(service, args);
                }
                catch (TargetInvocationException e)
                {
                    throw e.InnerException;
                }
                reply = Message.CreateMessage(request.Version, action + "Response", new ResultWriter(op, method.ReturnType, result));
            }
            catch (Exception e)
            {
                // The exception's own message is sent in the fault, while WCF by default sends a
                // generic message unless exception details are enabled.
                reply = Message.CreateMessage(request.Version, new FaultCode("Receiver"), e.Message, action + "Fault");
            }
            reply.Headers.RelatesTo = request.Headers.MessageId;
            return reply;
        }

        /// <summary>Stops listening at once; a connection not yet served is closed.</summary>
        public void Dispose()
        {
            lock (stop)
            {
                stop.Cancel();
                listening?.Dispose();
            }
        }

        class ResultWriter : BodyWriter
        {
            readonly string op;
            readonly Type type;
            readonly object result;

            public ResultWriter(string op, Type type, object result) : base(true)
            {
                this.op = op;
                this.type = type;
                this.result = result;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement(op + "Response", Ns);
                if (type != typeof(void))
                {
                    new DataContractSerializer(type, op + "Result", Ns).WriteObject(writer, result);
                }
                writer.WriteEndElement();
            }
        }
    }
}
