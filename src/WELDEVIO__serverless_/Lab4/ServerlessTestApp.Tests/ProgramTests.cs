/*
 * Load-tests the ServerlessTestApp executable end to end. Each test opens a local HTTP server with
 * Serve, starts the app as a child process with Run, types the server's endpoint and a request
 * count into the app's input, and then checks both the request bodies the server recorded and the
 * text the app printed.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace ServerlessTestApp.Tests
{
    public class ProgramTests
    {
        static string Run(string endpoint, int totalRequest)
        {
            using (var process = Process.Start(new ProcessStartInfo("dotnet", "ServerlessTestApp.dll") { RedirectStandardInput = true, RedirectStandardOutput = true }))
            {
                process.StandardInput.WriteLine(endpoint);
                process.StandardInput.WriteLine(totalRequest);

                string output = "", line;
                // Output is gathered until it contains "Total time: " or the stream ends, so
                // anything the app prints after that summary is ignored.
                while (!output.Contains("Total time: ") && (line = process.StandardOutput.ReadLine()) != null)
                {
                    output += line + "\n";
                }
                // The process is killed once the summary has been read, so the test never waits
                // for the app to exit by itself.
                process.Kill();
                return output;
            }
        }

        static string Serve(int status, List<string> bodies)
        {
            // Binding port 0 makes the OS pick a free port; the listener is stopped at once so
            // HttpListener can take that same port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string endpoint = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
            free.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(endpoint);
            listener.Start();
            // This loop never returns and adds every request body to the caller's list from a
            // background thread.
            Task.Run(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    bodies.Add(new StreamReader(context.Request.InputStream).ReadToEnd());
                    context.Response.StatusCode = status;
                    context.Response.Close();
                }
            });
            return endpoint;
        }

        [Fact]
        public void PostsTheFormOncePerRequest()
        {
            var bodies = new List<string>();
            string output = Run(Serve(200, bodies), 3);

            Assert.Equal(3, bodies.Count);
            Assert.All(bodies, body => Assert.Equal("Fever=0&Breathing=0&Sore=0&Dry=0&Hyper=0&abroad=0&contact=0&attended=0&visited=0&family=0", body));
            Assert.Contains("Total time: ", output);
            Assert.DoesNotContain("false", output);
            Assert.DoesNotContain("Error: ", output);
        }

        [Fact]
        public void ReportsEachFailure()
        {
            // Two requests that each print "false" give three pieces when the output is split on
            // "false".
            Assert.Equal(3, Run(Serve(500, new List<string>()), 2).Split("false").Length);

            // An empty endpoint must produce an error line and still end with the total time.
            string output = Run("", 1);
            Assert.Contains("Error: ", output);
            Assert.Contains("Total time: ", output);
        }
    }
}
