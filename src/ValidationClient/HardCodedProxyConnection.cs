/*
 * Sends GET and POST requests over HTTPS to a fixed list of hosts, trying them in order and moving
 * to the next only on connection-level failures. Every attempt sends the first host's name in the
 * Host header. A successful attempt returns the status code and body from the shared Proxy
 * helpers; any other failure is rethrown to the caller.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using ZooCommon;

namespace ValidationClient
{
    class HardCodedProxyConnection
    {
        /// <summary>
        /// The first entry doubles as the Host header value for every attempt.
        /// </summary>
        private List<string> m_hostnames;

        public HardCodedProxyConnection(List<string> hostnames)
        {
            m_hostnames = hostnames;
        }

        public (HttpStatusCode, string) Get(string path)
        {
            for (int i = 0; i < m_hostnames.Count; i++)
            {
                string ip = m_hostnames[i];
                try
                {
                    using (var client = TelteRa.Network.Proxy.CreateHttpClient())
                    {
                        // Each attempt gets 20 seconds, so with three hosts that all time out a
                        // call can take about a minute.
                        client.Timeout = new TimeSpan(0, 0, 20);
                        // Later entries are reached by address while the request still names the
                        // first host.
                        client.DefaultRequestHeaders.Add("Host", m_hostnames[0]);

                        var url = "https://" + ip + path;
                        return TelteRa.Network.Proxy.GetSynchronous(client, url);
                    }
                }
                catch (Exception ex)
                {
                    if (null != ex.InnerException)
                    {
                        if (ex is HttpRequestException)
                        {
                            // An HttpRequestException caused by a socket or TLS authentication
                            // failure moves on to the next host, but only if one remains. Any
                            // other failure, or a failure on the last host, is rethrown.
                            if (ex.InnerException is System.Net.Sockets.SocketException || ex.InnerException is System.Security.Authentication.AuthenticationException )
                            {
                                if (i < (m_hostnames.Count - 1))
                                {
                                    continue;
                                }
                            }
                        }
                    }

                    throw;
                }
            }

            // This is reached only with an empty host list, because every iteration returns,
            // continues or rethrows.
            throw new ArgumentException("Hard coded proxy error");
        }

        public (HttpStatusCode, string) Post(string path, Dictionary<string, string> data)
        {
            for (int i = 0; i < m_hostnames.Count; i++)
            {
                string ip = m_hostnames[i];
                try
                {
                    using (var client = TelteRa.Network.Proxy.CreateHttpClient())
                    {
                        client.Timeout = new TimeSpan(0, 0, 20);
                        client.DefaultRequestHeaders.Add("Host", m_hostnames[0]);
                        client.DefaultRequestHeaders.Add("x-response-format", "application/json");

                        // The body is built from data by Http.DictionaryToHttpPost and sent as
                        // UTF-8 form content.
                        HttpContent content = new StringContent(Http.DictionaryToHttpPost(data), Encoding.UTF8, "application/x-www-form-urlencoded");

                        var url = "https://" + ip + path;

                        return TelteRa.Network.Proxy.PostSynchronous(client, url, content);
                    }
                }
                catch (Exception ex)
                {
                    if (null != ex.InnerException)
                    {
                        // Post checks only the inner exception's type name, whatever the outer
                        // type is. Authentication failures are rethrown here rather than retried
                        // on the next host.
                        if (ex.InnerException.GetType().Name == "SocketException")
                        {
                            if (i < (m_hostnames.Count - 1))
                            {
                                continue;
                            }
                        }
                    }

                    throw;
                }
            }

            throw new ArgumentException("Hard coded proxy error");
        }
    }
}
