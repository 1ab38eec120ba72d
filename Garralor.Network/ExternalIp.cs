using System.IO;
using System.Net;
using System.Net.Cache;

namespace Garralor.Network
{
    public static class ExternalIp
    {
        /// <summary>
        /// the address of the IP service
        /// </summary>
        public static string ServiceUrl { get; set; } = "https://ipcheck.example/api/ip-address";

        /// <summary>
        /// Returns the response body as read, or null on a WebException, on a status description
        /// other than "OK", or when there is no response stream.
        /// </summary>
        public static string RequestExternalIp()
        {
            try
            {
                //make sure we bypass any caches

                var policy = new RequestCachePolicy(RequestCacheLevel.BypassCache);
                //the service gives a
                //plain text response of your external IP.

                var request = (HttpWebRequest)WebRequest.Create(ServiceUrl);
                //set our cache policy
                request.CachePolicy = policy;
                // 1500 * 10 gives a 15000 ms (15 second) timeout.
                request.Timeout = 1500 * 10;
                request.UserAgent = "Garralor iStatus 1.0";
                //setting this to false fixes the connection hang as well
                request.KeepAlive = false;
                request.Method = "GET";
                var response = request.GetResponse();
                // The description text is compared, not the numeric status code, so any other
                // description yields null.
                if (((HttpWebResponse)response).StatusDescription != "OK")
                {
                    request.Abort();
                    response.Close();
                    return null;
                }
                //pump the data...
                var responseStream = response.GetResponseStream();
                if (responseStream != null)
                {
                    var reader = new StreamReader(responseStream);
                    var str = reader.ReadToEnd();
                    request.Abort();
                    reader.Close();
                    response.Close();
                    return str;
                }
            }
            catch (WebException)
            {
                return null;
            }
            return null;
        }
    }
}
