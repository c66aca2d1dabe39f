/*
 * Provides the current time from an NTP query and falls back to the local UTC clock.
 * NtpDateTimeNow runs the query on a worker task with a five-second limit. A failed query or a
 * timeout clears a shared static flag, and after that every later call returns DateTime.UtcNow
 * without trying the network.
 */
#pragma warning disable CA5351 // Do Not Use Broken Cryptographic Algorithms
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace ZooCommon
{
  static class Time
  {

    static bool NtpServersResponding = true;

    /// <summary>
    /// Waits for whichever finishes first, func or the delay; if the delay wins, a TimeoutException
    /// is thrown while func keeps running. A failure inside func surfaces from Result as an
    /// AggregateException, and its inner exception is rethrown.
    /// </summary>
    private static T RunFuncWithTimeout<T>(Func<T> func, TimeSpan timeout)
    {
      Task delay = Task.Delay(timeout);
      Task<T> run = Task.Run(() => func());
      try
      {
        Task.WaitAny(new Task[2]
        {
          delay,
          run
        });
        if (run.IsCompleted)
          return run.Result;
        throw new TimeoutException();
      }
      catch (TimeoutException ex)
      {
        throw ex;
      }
      catch (Exception ex)
      {
        throw ex.InnerException;
      }
    }

    private static DateTime GetNowUsingNtp()
    {
      byte[] ntpData;
      IPEndPoint endPoint;
      ulong intPart;
      ulong fractPart;
      DateTime networkDateTime;
      try
      {
        ntpData = new byte[48];
        ntpData[0] = 27;
        endPoint = new IPEndPoint(Dns.GetHostEntry("pool.ntp.org").AddressList[0], 123);
        using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
        {
          // Send and receive each give up after three seconds, inside the five-second limit; any
          // socket or DNS error lands in the catch below.
          socket.ReceiveTimeout = 3000;
          socket.SendTimeout = 3000;
          socket.Connect(endPoint);
          socket.Send(ntpData);
          socket.Receive(ntpData);
          socket.Close();
        }
        // v holds bytes 40-43 read big-endian as whole seconds, intPart holds bytes 44-47 as a
        // fraction in units of 2^-32 second, and fractPart combines them into milliseconds added
        // to the base date below. For example, 1 second with a fraction of 0x80000000 gives 1000 +
        // 500 = 1500 ms.
        ulong v = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | (ulong)ntpData[43];
        intPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | (ulong)ntpData[47];
        fractPart = v * 1000UL + intPart * 1000UL / 0x100000000UL;
        networkDateTime = new DateTime(1900, 1, 1);
        networkDateTime = networkDateTime.AddMilliseconds((long)fractPart);
      }
      catch
      {
        NtpServersResponding = false;
        // NTP request is not answered properly.
        //as a backup, use local clock time.
        networkDateTime = DateTime.UtcNow;
      }
      return networkDateTime;
    }

    internal static DateTime NtpDateTimeNow()
    {
      try
      {
        return NtpServersResponding
            ? RunFuncWithTimeout(GetNowUsingNtp, TimeSpan.FromSeconds(5))
            : DateTime.UtcNow;
      }
      catch
      {
        NtpServersResponding = false;
        return DateTime.UtcNow;
      }
    }
  }
}
