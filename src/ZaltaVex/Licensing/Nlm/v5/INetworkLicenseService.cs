using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace ZaltaVex.Licensing.Nlm.v5
{
    /// <summary>
    /// The network licence service: a client sends a message, in the version it wants the answer
    /// in, or plain bytes, and gets the server's answer back; a refusal comes back as a fault
    /// carrying NetworkLicenseServiceExceptionDetails.
    /// </summary>
    [ServiceContract(Namespace="http://www.zaltavex.com/services/2009/nlm/", CallbackContract=typeof(INetworkLicenseCallback))]
    internal interface INetworkLicenseService
    {
        [OperationContract(Name="SendMessage")]
        [FaultContract(typeof(NetworkLicenseServiceExceptionDetails))]
        NetworkLicenseMessage Send(NetworkLicenseMessage message, int desiredVersion);

        [OperationContract(Name="SendBytes")]
        [FaultContract(typeof(NetworkLicenseServiceExceptionDetails))]
        byte[] Send(byte[] message);
    }

    /// <summary>
    /// What the licence server sends a client unasked, over the duplex channel.
    /// </summary>
    internal interface INetworkLicenseCallback
    {
        [OperationContract(IsOneWay=true)]
        void Receive(NetworkLicenseMessage message);
    }

    [DataContract(Namespace="http://www.zaltavex.com/services/2009/nlm/")]
    internal class NetworkLicenseMessage
    {
    }

    /// <summary>
    /// Why the licence server refused a request.
    /// </summary>
    [Serializable]
    [DataContract(Namespace="http://www.zaltavex.com/services/2009/nlm/")]
    internal class NetworkLicenseServiceExceptionDetails
    {
        [DataMember]
        public string Message { get; set; }
    }
}
