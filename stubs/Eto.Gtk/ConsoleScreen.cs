// Part of the Eto platform stand-in: a modal dialog shown as text on the console. It prints the
// title and the visible controls in order, prints again whenever they change, and reads lines:
// a button's, link's or check box's text clicks it, "N=text" types into text box N.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Eto.Forms;

namespace Eto.GtkSharp
{
  class ConsoleScreen : SynchronizationContext
  {
    static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
    static Thread reader;
    static ConsoleScreen active;

    readonly HandlerProxy dialog;
    readonly List<TextBox> boxes = new List<TextBox>();
    readonly List<TextControl> clickables = new List<TextControl>();
    Thread thread;
    bool inputEnded;
    string printed;

    public ConsoleScreen(HandlerProxy dialog)
    {
      this.dialog = dialog;
    }

    public void Run()
    {
      var previous = Current;
      SetSynchronizationContext(this);
      thread = Thread.CurrentThread;
      active = this;
      StartReader();
      Print();
      // A real modal loop returns only when the dialog closes; this one also returns when console
      // input ends, with the dialog still open and Closed never raised.
      while (dialog.Get("Closed") is null && !inputEnded)
      {
        queue.Take()();
        Print();
      }
      active = null;
      SetSynchronizationContext(previous);
    }

    /// <summary>Runs the action on the screen's thread while a screen runs, else at once.</summary>
    public static void Invoke(Action action, bool wait)
    {
      var screen = active;
      if (screen is null || Thread.CurrentThread == screen.thread)
        action();
      else if (!wait)
        queue.Add(action);
      else
      {
        using (var done = new ManualResetEventSlim())
        {
          queue.Add(() => { try { action(); } finally { done.Set(); } });
          done.Wait();
        }
      }
    }

    public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

    public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state), wait: true);

    static void StartReader()
    {
      if (reader != null)
        return;
      reader = new Thread(() =>
      {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
          var typed = line;
          queue.Add(() => active?.Type(typed));
        }
        queue.Add(() => { if (active != null) active.inputEnded = true; });
      }) { IsBackground = true };
      reader.Start();
    }

    void Print()
    {
      var text = Render();
      if (text == printed)
        return;
      printed = text;
      Console.WriteLine(text);
    }

    string Render()
    {
      boxes.Clear();
      clickables.Clear();
      var window = (Window)dialog.Widget;
      var builder = new StringBuilder();
      builder.AppendLine("==== " + window.Title + " ====");
      Write(window, builder);
      return builder.ToString();
    }

    void Write(Control control, StringBuilder builder)
    {
      // Only Visible filters what is listed; a control whose Enabled is false is still printed and
      // typing its text still clicks it, which a disabled control in a real window does not allow.
      if (control is null || !control.Visible)
        return;
      switch (control)
      {
        case TextBox box:
          boxes.Add(box);
          builder.AppendLine($"{boxes.Count}=[{box.Text}]");
          break;
        case CheckBox check:
          clickables.Add(check);
          builder.AppendLine($"[{(check.Checked == true ? "x" : " ")}] {check.Text}");
          break;
        case Button _:
        case LinkButton _:
          clickables.Add((TextControl)control);
          builder.AppendLine($"[{(control is Button ? "button" : "link")}] {((TextControl)control).Text}");
          break;
        case Label label:
          if (!string.IsNullOrWhiteSpace(label.Text))
            builder.AppendLine(label.Text.Replace("\r\n", "\n"));
          break;
        case Container container:
          foreach (var child in container.Controls)
            Write(child, builder);
          break;
      }
    }

    void Type(string line)
    {
      line = line.Trim();
      var match = Regex.Match(line, @"^(\d+)=(.*)$");
      var target = clickables.FirstOrDefault(c => string.Equals(c.Text, line, StringComparison.OrdinalIgnoreCase));
      if (target is Button button)
        button.PerformClick();
      else if (target is LinkButton link)
        ((LinkButton.ICallback)((ICallbackSource)link).Callback).OnClick(link, EventArgs.Empty);
      else if (target is CheckBox check)
      {
        check.Checked = check.Checked != true;
        ((CheckBox.ICallback)((ICallbackSource)check).Callback).OnCheckedChanged(check, EventArgs.Empty);
      }
      else if (match.Success && int.TryParse(match.Groups[1].Value, out var n) && n >= 1 && n <= boxes.Count)
      {
        var box = boxes[n - 1];
        box.Text = match.Groups[2].Value;
        ((TextControl.ICallback)((ICallbackSource)box).Callback).OnTextChanged(box, EventArgs.Empty);
      }
      else
        Console.WriteLine($"(nothing here to click or type for \"{line}\")");
    }
  }
}
