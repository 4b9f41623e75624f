// Stand-in for MSMQ and WCF's NetMsmqBinding, which are Windows only (.NET 10's WCF client has no NetMsmqBinding).
// A queue is a folder, <MSMQ_ROOT, else msmq in the temp folder>/<host>/<path of the address>, that its host creates;
// a send writes the binary-encoded WCF message whole as one file of it, named in send order.
using System.IO;
using System.ServiceModel.Channels;

namespace System.ServiceModel
{
    /// <summary>
    /// In WCF this enum also has System, which is the real binding's default; here the default is
    /// None, so a missing queue makes Send throw unless Custom is set.
    /// </summary>
    public enum DeadLetterQueue { None, Custom }

    /// <summary>
    /// Only the dead-letter settings exist here; the real binding also has ExactlyOnce, Durable,
    /// Security and more, which this stub neither offers nor applies.
    /// </summary>
    public class NetMsmqBinding : Binding
    {
        public DeadLetterQueue DeadLetterQueue { get; set; }

        public Uri CustomDeadLetterQueue { get; set; }

        public override string Scheme { get { return "net.msmq"; } }

        public override BindingElementCollection CreateBindingElements()
        {
            return new BindingElementCollection { new BinaryMessageEncodingBindingElement(), new QueueTransport(this) };
        }

        public static string QueueFolder(Uri address)
        {
            var root = Environment.GetEnvironmentVariable("MSMQ_ROOT") ?? Path.Combine(Path.GetTempPath(), "msmq");
            return Path.Combine(root, address.Host, address.AbsolutePath.Trim('/'));
        }
    }

    class QueueTransport : TransportBindingElement
    {
        readonly NetMsmqBinding binding;

        public QueueTransport(NetMsmqBinding binding) { this.binding = binding; }

        public override string Scheme { get { return binding.Scheme; } }

        public override BindingElement Clone() { return new QueueTransport(binding); }

        public override bool CanBuildChannelFactory<TChannel>(BindingContext context) { return typeof(TChannel) == typeof(IOutputChannel); }

        public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
        {
            return (IChannelFactory<TChannel>)new QueueChannelFactory(binding, context);
        }
    }

    class QueueChannelFactory : ChannelFactoryBase<IOutputChannel>
    {
        internal readonly NetMsmqBinding Binding;
        internal readonly MessageEncoder Encoder;

        public QueueChannelFactory(NetMsmqBinding binding, BindingContext context) : base(context.Binding)
        {
            Binding = binding;
            Encoder = context.BindingParameters.Find<MessageEncodingBindingElement>().CreateMessageEncoderFactory().Encoder;
        }

        protected override IOutputChannel OnCreateChannel(EndpointAddress address, Uri via) { return new QueueChannel(this, address, via); }

        protected override void OnOpen(TimeSpan timeout) { }

        // the asynchronous forms are not called by the synchronous one-way calls of the clients
        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
        protected override void OnEndOpen(IAsyncResult result) { throw new NotSupportedException(); }
    }

    class QueueChannel : ChannelBase, IOutputChannel
    {
        readonly QueueChannelFactory factory;

        public QueueChannel(QueueChannelFactory factory, EndpointAddress address, Uri via) : base(factory)
        {
            this.factory = factory;
            RemoteAddress = address;
            Via = via;
        }

        public EndpointAddress RemoteAddress { get; }

        public Uri Via { get; }

        public void Send(Message message) { Send(message, DefaultSendTimeout); }

        public void Send(Message message, TimeSpan timeout)
        {
            var folder = NetMsmqBinding.QueueFolder(Via);
            if (!Directory.Exists(folder))
            {
                if (factory.Binding.DeadLetterQueue != DeadLetterQueue.Custom)
                {
                    throw new EndpointNotFoundException("There is no queue at " + Via);
                }
                folder = NetMsmqBinding.QueueFolder(factory.Binding.CustomDeadLetterQueue);
                Directory.CreateDirectory(folder);
            }

            RemoteAddress.ApplyTo(message);
            var file = Path.Combine(folder, string.Format("{0:D19}-{1:N}", DateTime.UtcNow.Ticks, Guid.NewGuid()));
            using (var stream = File.Create(file + ".tmp"))
            {
                factory.Encoder.WriteMessage(message, stream);
            }
            File.Move(file + ".tmp", file + ".msg");
        }

        protected override void OnAbort() { }

        protected override void OnOpen(TimeSpan timeout) { }

        protected override void OnClose(TimeSpan timeout) { }

        /// <summary>
        /// Asynchronous sends throw here, whereas WCF output channels support them.
        /// </summary>
        public IAsyncResult BeginSend(Message message, AsyncCallback callback, object state) { throw new NotSupportedException(); }
        public IAsyncResult BeginSend(Message message, TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
        public void EndSend(IAsyncResult result) { throw new NotSupportedException(); }
        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
        protected override void OnEndOpen(IAsyncResult result) { throw new NotSupportedException(); }
        protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }
        protected override void OnEndClose(IAsyncResult result) { throw new NotSupportedException(); }
    }
}
