using System;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Garralor.Network
{
    public static class Pinger
    {
        /// <summary>
        /// Wraps a PingReply as PingData for delegate callbacks; a null reply, used when SendAsync
        /// throws, leaves Data null, so callbacks must check it.
        /// </summary>
        public class PingAsycCompletedEventArgs : EventArgs
        {

            internal PingAsycCompletedEventArgs(PingReply reply)
            {
                if (reply != null)
                {
                    // Data is filled for every non-null reply, including failed ones, with AmIUp
                    // false unless the status is Success.
                    Data = new PingData
                               {
                                   Address = reply.Address,
                                   RoundTrip = reply.RoundtripTime,
                                   BufferLength = reply.Buffer.Length,
                                   AmIUp = reply.Status == IPStatus.Success,
                               };
                    // Options can be null on a reply, in which case Ttl and DontFragment keep
                    // their defaults of 0 and false.
                    if (reply.Options != null)
                    {
                        Data.Ttl = reply.Options.Ttl;
                        Data.DontFragment = reply.Options.DontFragment;
                    }
                }
            }

            public PingData Data
            {
                get;
                set;
            }
        }

        /// <summary>
        /// The signature callers supply to the async methods; sender is the Ping instance that ran
        /// the request.
        /// </summary>
        public delegate void PingCompletedDelegate(object sender, PingAsycCompletedEventArgs e);

        /// <summary>
        /// Holds the caller's delegate so it can travel through SendAsync's user token to the
        /// shared completion handler.
        /// </summary>
        private class PingCallbackObject
        {
            public readonly PingCompletedDelegate Callback;

            public PingCallbackObject(PingCompletedDelegate del)
            {
                Callback = del;
            }
        }

        public static PingData PingHostData(string host)
        {
            if (host.StartsWith("http://"))
            {
                host = host.Replace("http://", "");
            }
            else if (host.StartsWith("https://"))
            {
                host = host.Replace("https://", "");
            }
            var pingSender = new Ping();
            var options = new PingOptions
                              {
                                  DontFragment = true,
                              };
            // 32 ASCII characters give a 32-byte payload.
            var buffer = Encoding.ASCII.GetBytes("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
            // The first attempt waits 1000 ms, and each failure doubles the wait to 2000 and then
            // 4000 ms, so a host that never answers can cost about 7 seconds in total.
            var timeout = 1000;
            try
            {
                if (host != null)
                {
                    // Any status other than Success, not only a timeout, triggers the next, longer
                    // attempt.
                    var reply = pingSender.Send(host, timeout, buffer, options);
                    if (reply != null && reply.Status == IPStatus.Success)
                    {
                        return new PingData
                                   {
                                       Address = reply.Address,
                                       RoundTrip = reply.RoundtripTime,
                                       Ttl = reply.Options != null ? reply.Options.Ttl : 0,
                                       DontFragment = reply.Options != null && reply.Options.DontFragment,
                                       BufferLength = reply.Buffer.Length,
                                       AmIUp = true,
                                   };
                    }
                    else
                    {
                        timeout = 2000;
                        reply = pingSender.Send(host, timeout, buffer, options);
                        if (reply != null && reply.Status == IPStatus.Success)
                        {
                            return new PingData
                                       {
                                           Address = reply.Address,
                                           RoundTrip = reply.RoundtripTime,
                                           Ttl = reply.Options != null ? reply.Options.Ttl : 0,
                                           DontFragment = reply.Options != null && reply.Options.DontFragment,
                                           BufferLength = reply.Buffer.Length,
                                           AmIUp = true,
                                       };
                        }
                        else
                        {
                            timeout = 4000;
                            reply = pingSender.Send(host, timeout, buffer, options);


                            if (reply != null && reply.Status == IPStatus.Success)
                            {
                                return new PingData
                                           {
                                               Address = reply.Address,
                                               RoundTrip = reply.RoundtripTime,
                                               Ttl = reply.Options != null ? reply.Options.Ttl : 0,
                                               DontFragment = reply.Options != null && reply.Options.DontFragment,
                                               BufferLength = reply.Buffer.Length,
                                               AmIUp = true,
                                           };
                            }
                            // After three failures only AmIUp is set; Address, RoundTrip and the
                            // other fields stay at null or zero.
                            return new PingData
                                       {
                                           AmIUp = false,
                                       };
                        }

                    }
                }
                return new PingData
                           {
                               AmIUp = false,
                           };
            }
            catch (PingException ex)
            {
                // Ping errors, such as a name that cannot be resolved, are written to the console
                // before the host is reported as down.
                Console.WriteLine(host + " " + ex.Message);
                return new PingData
                           {
                               AmIUp = false,
                           };
            }
            catch (ArgumentNullException)
            {

                return new PingData
                           {
                               AmIUp = false,
                           };
            }
            catch (SocketException)
            {
                return new PingData
                           {
                               AmIUp = false,
                           };
            }
        }

        /// <summary>
        /// Makes a single attempt with a 4000 ms timeout and returns true only on Success; ping and
        /// socket errors become false.
        /// </summary>
        public static bool PingHost(string host)
        {
            if (host.StartsWith("http://"))
            {
                host = host.Replace("http://", "");
            }
            else if (host.StartsWith("https://"))
            {
                host = host.Replace("https://", "");
            }
            var pingSender = new Ping();
            var options = new PingOptions
                              {
                                  DontFragment = true,
                              };
            var buffer = Encoding.ASCII.GetBytes("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
            const int timeout = 4000;
            try
            {
                var reply = pingSender.Send(host, timeout, buffer, options);
                return reply != null && reply.Status == IPStatus.Success;
            }
            catch (PingException)
            {
                return false;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Test ping by IP address
        /// </summary>
        /// <param name="myaddress"></param>
        /// <returns></returns>
        public static bool PingIp(IPAddress myaddress)
        {
            // Like PingHost but takes an address, so no scheme stripping or name resolution
            // happens; only PingException is turned into false.
            var pingSender = new Ping();
            var options = new PingOptions
                              {
                                  DontFragment = true,
                              };
            var buffer = Encoding.ASCII.GetBytes("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
            const int timeout = 4000;
            try
            {
                var reply = pingSender.Send(myaddress, timeout, buffer, options);
                return reply != null && reply.Status == IPStatus.Success;
            }
            catch (PingException)
            {
                return false;
            }
        }

        /// <summary>
        /// Test ping by host name
        /// </summary>
        /// <param name="host"></param>
        /// <param name="del"></param>
        public static void PingHostDataAsync(string host, PingCompletedDelegate del)
        {
            if (host.StartsWith("http://"))
            {
                host = host.Replace("http://", "");
            }
            else if (host.StartsWith("https://"))
            {
                host = host.Replace("https://", "");
            }
            // A new Ping is created per call so several requests can run at once, since one Ping
            // instance accepts only one SendAsync at a time.
            var pingSender = new Ping();
            pingSender.PingCompleted += pingSender_PingCompleted;
            var options = new PingOptions
                              {
                                  DontFragment = true,
                              };
            var buffer = Encoding.ASCII.GetBytes("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
            try
            {
                var obj = new PingCallbackObject(del);
                // The wrapped delegate rides along as the user token and comes back in
                // PingCompletedEventArgs.UserState.
                pingSender.SendAsync(host, 4000, buffer, options, obj);
            }
            catch (PingException)
            {
                // If SendAsync throws before the request starts, the delegate is called at once on
                // this thread with Data null, so the caller hears back whether or not the request
                // started.
                del?.Invoke(pingSender, new PingAsycCompletedEventArgs(null));
            }
            catch (Exception)
            { del?.Invoke(pingSender, new PingAsycCompletedEventArgs(null)); }
        }

        /// <summary>
        /// Test ping by host name
        /// </summary>
        /// <param name="host"></param>
        /// <param name="del"></param>
        public static void PingHostAsync(string host, PingCompletedDelegate del)
        {
            // Takes the same steps as PingHostDataAsync; both deliver results through the same
            // handler and the same event args.
            if (host.StartsWith("http://"))
            {
                host = host.Replace("http://", "");
            }
            else if (host.StartsWith("https://"))
            {
                host = host.Replace("https://", "");
            }
            var pingSender = new Ping();
            pingSender.PingCompleted += pingSender_PingCompleted;
            var options = new PingOptions
                              {
                                  DontFragment = true,
                              };
            var buffer = Encoding.ASCII.GetBytes("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
            try
            {
                var obj = new PingCallbackObject(del);
                pingSender.SendAsync(host, 4000, buffer, options, obj);
            }
            catch (PingException)
            {
                del?.Invoke(pingSender, new PingAsycCompletedEventArgs(null));
            }
            catch (Exception)
            { del?.Invoke(pingSender, new PingAsycCompletedEventArgs(null)); }
        }

        /// <summary>
        /// Address-based variant of the async ping, which skips scheme stripping and name
        /// resolution.
        /// </summary>
        public static void PingIpAsync(IPAddress myaddress, PingCompletedDelegate del)
        {

            var pingSender = new Ping();

            // When the PingCompleted event is raised,
            // the pingSender_PingCompleted method is called.
            pingSender.PingCompleted += pingSender_PingCompleted;

            // Create a buffer of 32 bytes of data to be transmitted.
            var options = new PingOptions
                              {
                                  DontFragment = true,
                              };
            var buffer = Encoding.ASCII.GetBytes("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
            try
            {
                var obj = new PingCallbackObject(del);
                pingSender.SendAsync(myaddress, 4000, buffer, options, obj);
            }
            catch (PingException)
            {
                del?.Invoke(pingSender, new PingAsycCompletedEventArgs(null));
            }
            catch (Exception)
            { del?.Invoke(pingSender, new PingAsycCompletedEventArgs(null)); }
        }

        /// <summary>
        /// The shared completion handler for every async ping. It ignores events whose user state
        /// is not a PingCallbackObject with a delegate, and otherwise forwards the reply, which can
        /// be null when the request failed or was cancelled.
        /// </summary>
        private static void pingSender_PingCompleted(object sender, PingCompletedEventArgs e)
        {
            if (e != null && e.UserState != null)
            {
                var callback = e.UserState as PingCallbackObject;
                if (callback != null && callback.Callback != null)
                {
                    // sender is passed through unchanged, so the callback receives the Ping that
                    // ran this request.
                    callback.Callback(sender, new PingAsycCompletedEventArgs(e.Reply));
                }
            }
        }
    }
}
