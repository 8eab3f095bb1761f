// Stand-in for the Central PC: starts it on 127.0.0.1 with central.json beside it.
// A typed line `feedback TEXT` sends TEXT to the tablets as a feedback message; `quit` stops it.
using var central = new Central(Path.Combine(AppContext.BaseDirectory, "central.json"));
central.Start();
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.StartsWith("feedback ")) central.Feedback(line.Substring(9));
    else if (line == "quit") return;
}
Thread.Sleep(Timeout.Infinite);
