/*
 * Checks how a connection that is given a list of hosts tries them in order and which failure it
 * passes on. Two kinds of dead host are built here. A refused host is a free port with no
 * listener. A plain-text host accepts the connection, but its reply is not a TLS handshake. Get
 * moves on after either failure and wraps the last host's failure as the inner exception. Post
 * moves on only after a refusal. An empty host list throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace ValidationClient.Tests
{
  public class HardCodedProxyConnectionTests
  {
    /// <summary>
    /// A host that answers in plain text, so the TLS handshake fails: a host that answers, unlike a
    /// refused one.
    /// </summary>
    static string PlainTextHost()
    {
      // Port 0 lets the system pick a free port, which is read back from LocalEndpoint for the
      // returned address.
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      // One client is accepted and sent an HTTP status line, which a TLS client cannot take as a
      // handshake. The listener is stopped a second later, so it does not outlive the test.
      Task.Run(async () =>
      {
        using var client = await listener.AcceptTcpClientAsync();
        client.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 400 Bad Request\r\n\r\n"));
        await Task.Delay(1000);
        listener.Stop();
      });
      return "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    /// <summary>
    /// FreePort closes its listener before returning, so a connection here is refused. Each read of
    /// the property picks a new port.
    /// </summary>
    static string RefusedHost => "127.0.0.1:" + TestSetup.FreePort();

    [Fact]
    public void GetMovesOnFromARefusedOrFailedHandshakeAndPassesOnTheLastFailure()
    {
      // The refused host comes first and the handshake fails last, so the inner exception is the
      // authentication failure.
      var error = Assert.Throws<HttpRequestException>(() => new HardCodedProxyConnection(new List<string> { RefusedHost, PlainTextHost() }).Get("/ping"));
      Assert.IsAssignableFrom<AuthenticationException>(error.InnerException);
      // In the reverse order the inner exception is the socket error, which proves Get went on
      // past the failed handshake.
      error = Assert.Throws<HttpRequestException>(() => new HardCodedProxyConnection(new List<string> { PlainTextHost(), RefusedHost }).Get("/ping"));
      Assert.IsType<SocketException>(error.InnerException);
      Assert.Throws<ArgumentException>(() => new HardCodedProxyConnection(new List<string>()).Get("/ping"));
    }

    [Fact]
    public void PostMovesOnOnlyFromARefusedHost()
    {
      var data = new Dictionary<string, string> { { "a", "1" } };
      var error = Assert.Throws<HttpRequestException>(() => new HardCodedProxyConnection(new List<string> { RefusedHost, PlainTextHost() }).Post("/ping", data));
      Assert.IsAssignableFrom<AuthenticationException>(error.InnerException);
      // A failed handshake on the first host ends Post, so the refused host after it never shows
      // in the error.
      error = Assert.Throws<HttpRequestException>(() => new HardCodedProxyConnection(new List<string> { PlainTextHost(), RefusedHost }).Post("/ping", data));
      Assert.IsAssignableFrom<AuthenticationException>(error.InnerException);
      Assert.Throws<ArgumentException>(() => new HardCodedProxyConnection(new List<string>()).Post("/ping", data));
    }
  }
}
