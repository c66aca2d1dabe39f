// Stand-in for the licence server: a small HTTP server on 127.0.0.1 at the port its command line
// gives. It holds no licences, validations or accounts, so it refuses every validation and
// discovers nothing, computing each answer from the request:
//   POST /license/validate            error 916 when the form has no email, else 914
//   POST /license/discovery/user      the parameters of the address it is given
//   POST /license/discovery           success, status 902: no licence for that address
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

var port = args.Length > 0 ? int.Parse(args[0]) : 8080;
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"Licence server stand-in listening on http://127.0.0.1:{port}/");

while (true)
{
  var context = listener.GetContext();
  var request = context.Request;
  var form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
  var email = form["email"];
  object answer = request.HttpMethod != "POST" ? null : request.Url.AbsolutePath switch
  {
    "/license/validate" when string.IsNullOrWhiteSpace(email) =>
      Error(916, "An email address is required to validate a license."),
    "/license/validate" =>
      Error(914, $"The license key {form["cdkey"]} is not valid."),
    "/license/discovery/user" => new Dictionary<string, object> { ["email"] = email },
    "/license/discovery" => new Dictionary<string, object>
    {
      ["success"] = true,
      ["data"] = new Dictionary<string, object> { ["status"] = 902 }
    },
    _ => null
  };
  Console.WriteLine($"{request.HttpMethod} {request.Url.AbsolutePath} {(answer is null ? 404 : 200)}");
  context.Response.StatusCode = answer is null ? 404 : 200;
  context.Response.ContentType = "application/json";
  var body = Encoding.UTF8.GetBytes(answer is null ? "{}" : JsonSerializer.Serialize(answer));
  context.Response.OutputStream.Write(body);
  context.Response.Close();
}

static object Error(int code, string description) => new Dictionary<string, object>
{
  ["error"] = new Dictionary<string, object> { ["code"] = code, ["description"] = description }
};
