// Stand-in for WCF's net.pipe link (System.ServiceModel). Under Mono a net.pipe ServiceHost opens,
// but ChannelFactory<T>.CreateChannel() throws "Channel type IDuplexSessionChannel is not
// supported", so the plug-ins, Act! and Outlook are linked in-process here: an open host registers
// its service at its address, and a channel calls a new service instance for every call.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization;
using System.Runtime.Remoting.Proxies;

namespace System.ServiceModel
{
    [AttributeUsage(AttributeTargets.Interface)]
    public class ServiceContractAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class OperationContractAttribute : Attribute { }

    public enum ConcurrencyMode { Multiple }

    public enum InstanceContextMode { PerCall }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceBehaviorAttribute : Attribute
    {
        public ConcurrencyMode ConcurrencyMode { get; set; }
        public InstanceContextMode InstanceContextMode { get; set; }
        public bool UseSynchronizationContext { get; set; }
    }

    public enum NetNamedPipeSecurityMode { None }

    public class NetNamedPipeBinding
    {
        public NetNamedPipeBinding() { }

        public NetNamedPipeBinding(NetNamedPipeSecurityMode securityMode) { }
    }

    public class EndpointAddress
    {
        public EndpointAddress(string uri)
        {
            Uri = new Uri(uri);
        }

        public Uri Uri { get; private set; }
    }

    // Exceptions are serialized on their way back through a channel.
    [Serializable]
    public class FaultException : Exception
    {
        public FaultException(string reason) : base(reason) { }

        protected FaultException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class EndpointNotFoundException : Exception
    {
        public EndpointNotFoundException(string message) : base(message) { }

        protected EndpointNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    public interface ICommunicationObject
    {
        void Abort();

        void Close();
    }

    public class ServiceHost
    {
        /// <summary>
        /// The service type of each open address in this process.
        /// </summary>
        private static readonly Dictionary<string, Type> openAddresses = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        private readonly Type serviceType;
        private readonly List<string> addresses = new List<string>();
        private bool isOpen;
        private bool isFaulted;

        public ServiceHost(Type serviceType, Uri baseAddress)
        {
            this.serviceType = serviceType;
        }

        public void AddServiceEndpoint(Type implementedContract, NetNamedPipeBinding binding, Uri address)
        {
            addresses.Add(address.AbsoluteUri);
        }

        public void Open()
        {
            lock (openAddresses)
            {
                foreach (string address in addresses)
                {
                    if (openAddresses.ContainsKey(address))
                    {
                        // As in WCF, a host that fails to open is faulted, and only Abort ends it.
                        isFaulted = true;
                        throw new InvalidOperationException("The pipe name " + address + " is already in use.");
                    }
                }
                foreach (string address in addresses)
                    openAddresses.Add(address, serviceType);
                isOpen = true;
            }
        }

        public void Close()
        {
            if (isFaulted)
                throw new InvalidOperationException("The host cannot be closed, because it is in the Faulted state.");
            lock (openAddresses)
            {
                if (isOpen)
                {
                    foreach (string address in addresses)
                        openAddresses.Remove(address);
                    isOpen = false;
                }
            }
        }

        public void Abort()
        {
            isFaulted = false;
            Close();
        }

        internal static Type FindServiceType(string address)
        {
            lock (openAddresses)
            {
                Type serviceType;
                if (!openAddresses.TryGetValue(address, out serviceType))
                    throw new EndpointNotFoundException("There was no endpoint listening at " + address + ".");
                return serviceType;
            }
        }
    }

    public class ChannelFactory<TChannel>
    {
        private readonly EndpointAddress address;

        public ChannelFactory(NetNamedPipeBinding binding, EndpointAddress remoteAddress)
        {
            address = remoteAddress;
        }

        public TChannel CreateChannel()
        {
            return (TChannel)new ChannelProxy(address.Uri.AbsoluteUri).GetTransparentProxy();
        }

        /// <summary>
        /// Hands each call on to a new instance of the service open at the address.
        /// </summary>
        private class ChannelProxy : RealProxy, IRemotingTypeInfo
        {
            private readonly string address;

            public ChannelProxy(string address) : base(typeof(TChannel))
            {
                this.address = address;
            }

            public override IMessage Invoke(IMessage message)
            {
                IMethodCallMessage call = (IMethodCallMessage)message;
                // A channel holds no connection in-process, so Close and Abort have nothing to release.
                if (call.MethodBase.DeclaringType == typeof(ICommunicationObject))
                    return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
                try
                {
                    object service = Activator.CreateInstance(ServiceHost.FindServiceType(address));
                    object result = call.MethodBase.Invoke(service, call.Args);
                    return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
                }
                catch (TargetInvocationException ex)
                {
                    return new ReturnMessage(ex.InnerException, call);
                }
                catch (Exception ex)
                {
                    return new ReturnMessage(ex, call);
                }
            }

            public string TypeName { get; set; }

            // The channel is also its ICommunicationObject, as a WCF channel is.
            public bool CanCastTo(Type fromType, object o)
            {
                return fromType.IsAssignableFrom(typeof(TChannel)) || fromType == typeof(ICommunicationObject);
            }
        }
    }
}
