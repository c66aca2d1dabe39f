// Stand-in for the Eto.Forms Gtk platform (a renderer, not served here). Eto.Platform.Detect loads
// it on Linux as it would the real one. Every handler is a proxy that keeps its property values;
// a dialog's ShowModal is a text screen on the console (see ConsoleScreen).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Eto.Forms;

namespace Eto.GtkSharp
{
  public class Platform : Eto.Platform
  {
    public override string ID => "Gtk";

    public override bool IsDesktop => true;

    public Platform()
    {
      var handlers = typeof(Eto.Platform).Assembly.GetTypes()
        .Where(type => type.IsInterface && type.IsNested && type.Name == "IHandler");
      foreach (var type in handlers)
        Add(type, () => DispatchProxy.Create(type, typeof(HandlerProxy)));
    }
  }

  /// <summary>
  /// A handler that keeps what is set on it. Visible and Enabled read true until set; a new size
  /// raises SizeChanged; Invoke and AsyncInvoke run their action on the screen's thread;
  /// ShowModal raises Shown and runs the screen; Close ends it and raises Closed.
  /// </summary>
  public class HandlerProxy : DispatchProxy
  {
    readonly Dictionary<string, object> values = new Dictionary<string, object>();

    internal object Widget => Get("Widget");

    Control.ICallback ControlCallback => (Control.ICallback)((ICallbackSource)Widget).Callback;

    internal object Get(string name) => values.TryGetValue(name, out var value) ? value : null;

    protected override object Invoke(MethodInfo method, object[] args)
    {
      var name = method.Name;
      if (name.StartsWith("set_") && args.Length == 1)
      {
        var changed = !Equals(Get(name.Substring(4)), args[0]);
        values[name.Substring(4)] = args[0];
        if (changed && Widget is Control && (name == "set_Size" || name == "set_ClientSize"))
          ControlCallback.OnSizeChanged((Control)Widget, EventArgs.Empty);
        return null;
      }
      if (name.StartsWith("get_") && args.Length == 0)
      {
        if (values.TryGetValue(name.Substring(4), out var value))
          return value;
        if (name == "get_Visible" || name == "get_Enabled")
          return true;
      }
      switch (name)
      {
        case "Invoke":
          ConsoleScreen.Invoke((Action)args[0], wait: true);
          return null;
        case "AsyncInvoke":
          ConsoleScreen.Invoke((Action)args[0], wait: false);
          return null;
        case "ShowModal":
        case "ShowModalAsync":
          ControlCallback.OnShown((Control)Widget, EventArgs.Empty);
          new ConsoleScreen(this).Run();
          return name == "ShowModal" ? null : Task.CompletedTask;
        case "Close":
          values["Closed"] = true;
          ((Window.ICallback)((ICallbackSource)Widget).Callback).OnClosed((Window)Widget, EventArgs.Empty);
          return null;
      }
      var type = method.ReturnType;
      if (type == typeof(Task))
        return Task.CompletedTask;
      return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }
  }
}
