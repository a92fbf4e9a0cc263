using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Threading.Tasks;

namespace ServerlessTestApp
{
    class Program
    {
        public static string Endpoint { get; set; }
        static void Main(string[] args)
        {
            Console.Write($"Endpoint: ");

            Endpoint = Console.ReadLine();

            while (true)
            {
                Console.Write($"Total Request: ");

                // Input that isn't a non-negative number throws and ends the program; 0 sends
                // nothing.
                int totalRequest = Convert.ToInt32(Console.ReadLine());

                Task [] tasks = new Task[totalRequest];

                // Each index is written by exactly one iteration, so the array needs no lock.
                Parallel.For(0, totalRequest, (i) => {
                    tasks[i] = SendRequest();
                });

                // SendRequest starts each request before returning its task, so requests are
                // already in flight here; the time covers only waiting for them, not launching
                // them.
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();

                Task.WaitAll(tasks);

                stopwatch.Stop();

                Console.WriteLine($"Total time: {stopwatch.ElapsedMilliseconds}");
            }
        }

        /// <summary>
        /// All exceptions are caught and printed, so the returned task never faults and
        /// Task.WaitAll does not throw for a failed request.
        /// </summary>
        public static async Task SendRequest()
        {
            try
            {
                using (var client = new HttpClient())
                {    
                    var patientCurrenctDataInfo = new FormUrlEncodedContent(new[]
                        {
                        new KeyValuePair<string, string>("Fever", "0"),
                        new KeyValuePair<string, string>("Breathing", "0"),
                        new KeyValuePair<string, string>("Sore", "0"),
                        new KeyValuePair<string, string>("Dry", "0"),
                        new KeyValuePair<string, string>("Hyper", "0"),
                        new KeyValuePair<string, string>("abroad", "0"),
                        new KeyValuePair<string, string>("contact", "0"),
                        new KeyValuePair<string, string>("attended", "0"),
                        new KeyValuePair<string, string>("visited", "0"),
                        new KeyValuePair<string, string>("family", "0"),
                    });

                    var response = await client.PostAsync(Endpoint, patientCurrenctDataInfo);

                    if (!response.IsSuccessStatusCode)
                    {
                        Console.WriteLine("false");
                    }
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("Error: " + ex.Message);
            }
        }
    }
}
