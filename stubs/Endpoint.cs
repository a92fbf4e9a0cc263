// Stand-in for the serverless function that ServerlessTestApp load-tests: it answers 200 to a form with all ten answers, 400 otherwise.
using System.Net;
using System.Web;

string[] answers = { "Fever", "Breathing", "Sore", "Dry", "Hyper", "abroad", "contact", "attended", "visited", "family" };
var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{(args.Length > 0 ? args[0] : "7071")}/");
listener.Start();

while (true)
{
    var context = listener.GetContext();
    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
    Console.WriteLine(body);

    var form = HttpUtility.ParseQueryString(body);
    context.Response.StatusCode = answers.All(answer => form[answer] != null) ? 200 : 400;
    context.Response.Close();
}
