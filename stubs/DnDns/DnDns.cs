// Stand-in for the DnDns library, which NuGet does not serve: only what NsLookup.DoDnsLookup calls.
// The query itself is handed on to the NuGet package DNS 7.0.0.
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DNS.Client;
using DNS.Protocol;
using DNS.Protocol.ResourceRecords;
using DnDns.Enums;
using DnDns.Records;

namespace DnDns.Enums
{
    public enum NsType { A = 1 }

    public enum NsClass { INET = 1 }
}

namespace DnDns.Records
{
    public interface IDnsRecord
    {
    }

    internal class ARecord : IDnsRecord
    {
        private readonly string name;
        private readonly IPAddress address;

        internal ARecord(string name, IPAddress address)
        {
            this.name = name;
            this.address = address;
        }

        public override string ToString()
        {
            return name + " " + address;
        }
    }
}

namespace DnDns.Query
{
    public class DnsQueryResponse
    {
        public IDnsRecord[] Answers { get; internal set; }
    }

    public class DnsQueryRequest
    {
        /// <summary>
        /// This stub ignores the protocol argument and keeps only address records, while DnDns
        /// queries over the given protocol and returns every answer record.
        /// </summary>
        public DnsQueryResponse Resolve(string dnsServer, string host, NsType queryType, NsClass queryClass, ProtocolType protocol)
        {
            var request = new DnsClient(dnsServer).Create();
            request.Questions.Add(new Question(Domain.FromString(host), (RecordType)queryType, (RecordClass)queryClass));
            request.RecursionDesired = true;
            var response = request.Resolve().Result;
            return new DnsQueryResponse
            {
                Answers = response.AnswerRecords.OfType<IPAddressResourceRecord>()
                    .Select(r => (IDnsRecord)new ARecord(r.Name.ToString(), r.IPAddress)).ToArray()
            };
        }
    }
}
