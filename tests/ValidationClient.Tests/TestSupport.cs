using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Eto.Forms;
using ValidationClient.UI.Models;
using ValidationClient.UI.ViewModels;
using ValidationClient.Views;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValidationClient.Tests
{
  static class TestSetup
  {
    /// <summary>
    /// One Eto application for the run, on the platform the program detects, and a data folder
    /// of the run's own for the registration file.
    /// </summary>
    [ModuleInitializer]
    internal static void Initialize()
    {
      var data = Path.Combine(Path.GetTempPath(), "validation-client-tests-" + Environment.ProcessId);
      Directory.CreateDirectory(data);
      Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
      new Application(Eto.Platform.Detect);
    }

    public static int FreePort()
    {
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      var port = ((IPEndPoint)listener.LocalEndpoint).Port;
      listener.Stop();
      return port;
    }
  }

  /// <summary>
  /// The UI thread, as the console screen gives it to the program: the wizard tests run on it, and
  /// so does every continuation that their steps post, one at a time, so that a step is shown whole
  /// before a test reads or clicks it. What a step throws there fails the test that runs.
  /// </summary>
  sealed class UiThread : SynchronizationContext
  {
    static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
    static TaskCompletionSource running = new TaskCompletionSource();

    static UiThread()
    {
      new Thread(() =>
      {
        SetSynchronizationContext(new UiThread());
        foreach (var action in queue.GetConsumingEnumerable())
        {
          try { action(); }
          catch (Exception e) { running.TrySetException(e); }
        }
      }) { IsBackground = true }.Start();
    }

    public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

    public static Task Run(Func<Task> test)
    {
      var done = running = new TaskCompletionSource();
      queue.Add(async () =>
      {
        await test();
        done.TrySetResult();
      });
      return done.Task;
    }
  }

  /// <summary>
  /// The wizard as the program builds it from its options, driven by its buttons.
  /// </summary>
  sealed class Wizard
  {
    public LicenseUiModel Model;
    public ValidationDialog Dialog;
    public bool Closed;

    public Wizard(string server, params string[] more)
    {
      var args = new List<string> { "key=ABC-123", "product=Demo Product", "server=" + server };
      args.AddRange(more);
      Dialog = Program.CreateWizard(ZooCommon.Http.GetOptions(args), out Model);
      Dialog.Closed += (sender, e) => Closed = true;
    }

    public IEnumerable<string> Texts => Dialog.Children.OfType<TextControl>().Where(c => c.Visible).Select(c => c.Text);

    public void Click(string text)
    {
      var control = Dialog.Children.Single(c => c.Visible && (c as TextControl)?.Text == text);
      if (control is Button button)
        button.PerformClick();
      else
        ((CheckBox)control).Checked = true;
    }

    public void Type(int box, string text) => Dialog.Children.OfType<TextBox>().ElementAt(box - 1).Text = text;

    public async Task<T> WaitFor<T>() where T : BaseValidationStep
    {
      for (var waited = 0; waited < 30000 && !(Dialog.Current is T); waited += 20)
        await Task.Delay(20);
      return Assert.IsType<T>(Dialog.Current);
    }
  }

  /// <summary>
  /// A licence server of the test's own: answers each path with the body given for it, the slow
  /// path only after the client has given up, and keeps the forms posted to it.
  /// </summary>
  sealed class Responder : IDisposable
  {
    readonly HttpListener listener = new HttpListener();
    public readonly Dictionary<string, string> Answers = new Dictionary<string, string>();
    public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
    public string SlowPath;
    public readonly string Url;

    public Responder()
    {
      Url = $"http://127.0.0.1:{TestSetup.FreePort()}";
      listener.Prefixes.Add(Url + "/");
      listener.Start();
      Task.Run(Serve);
    }

    async Task Serve()
    {
      while (listener.IsListening)
      {
        HttpListenerContext context;
        try { context = await listener.GetContextAsync(); }
        catch (Exception) { return; }
        var path = context.Request.Url.AbsolutePath;
        Requests.Enqueue(path + "?" + new StreamReader(context.Request.InputStream).ReadToEnd());
        if (path == SlowPath)
          await Task.Delay(TimeSpan.FromSeconds(12));
        var body = Encoding.UTF8.GetBytes(Answers.TryGetValue(path, out var answer) ? answer : "");
        try
        {
          context.Response.OutputStream.Write(body);
          context.Response.Close();
        }
        catch (Exception) { }
      }
    }

    public void Dispose() => listener.Close();
  }

  /// <summary>
  /// The licence server stand-in from stubs/, started on a free port for the tests that use it.
  /// </summary>
  public sealed class LicenseServer : IDisposable
  {
    readonly Process process;
    public readonly string Url;

    public LicenseServer()
    {
      var port = TestSetup.FreePort();
      Url = $"http://127.0.0.1:{port}";
      var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "LicenseServer.dll")}\" {port}")
      {
        RedirectStandardOutput = true
      };
      process = Process.Start(start);
      process.StandardOutput.ReadLine();
    }

    public void Dispose()
    {
      process.Kill();
      process.Dispose();
    }
  }
}
