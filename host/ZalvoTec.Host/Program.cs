// The start: does the host's part of running the app (what Android's platform does on a phone)
// on the Xamarin.Forms platform stand-in, driven by commands typed on standard input.
using System;
using System.Globalization;
using System.Threading;
using Xamarin.Forms.Headless;
using ZalvoTec.Droid.Headless;

// The returned app is kept for the sleep and resume commands.
var app = HeadlessDroid.Start();
HeadlessPlatform.UnhandledException += e => Console.WriteLine($"error: {e}");
// Startup work finishes before the prompt is printed, so the first command meets a settled screen.
Settle();
Console.WriteLine("started: type tree, tap X Y, swipe left|right|up|down, back, sleep, resume, wait SECONDS, shot FILE.png, quit");

string line;
while ((line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    // The invariant culture reads 1.5 the same on any machine locale; a bad number throws
    // FormatException and a missing word IndexOutOfRangeException, and both are caught below.
    double Number(int i) => double.Parse(words[i], CultureInfo.InvariantCulture);
    try
    {
        switch (words[0])
        {
            case "tree":
                Console.Write(HeadlessPlatform.Run(HeadlessScreen.Tree));
                break;
            case "tap":
                Console.WriteLine(HeadlessPlatform.Run(() => HeadlessScreen.Tap(Number(1), Number(2))));
                break;
            case "swipe":
                // Each direction moves 100 units along one axis; any other word throws
                // FormatException and is reported as a bad command.
                var (dx, dy) = words[1] switch { "left" => (-100, 0), "right" => (100, 0), "up" => (0, -100), "down" => (0, 100), _ => throw new FormatException(words[1]) };
                Console.WriteLine(HeadlessPlatform.Run(() => HeadlessScreen.Swipe(dx, dy)));
                break;
            case "back":
                // False means nothing took the back press, which ends the loop the way the app
                // would close.
                if (!HeadlessPlatform.Run(HeadlessScreen.Back))
                {
                    Console.WriteLine("back: the app closes");
                    return;
                }
                Console.WriteLine("back");
                break;
            case "sleep":
                HeadlessPlatform.Invoke(app.SendSleep);
                Console.WriteLine("sleep");
                break;
            case "resume":
                HeadlessPlatform.Invoke(app.SendResume);
                Console.WriteLine("resume");
                break;
            case "wait":
                // Only this reading thread sleeps, so wait 0.5 gives the app half a second to run
                // on its own.
                Thread.Sleep(TimeSpan.FromSeconds(Number(1)));
                break;
            case "shot":
                HeadlessPlatform.Invoke(() => HeadlessScreen.Shot(words[1]));
                Console.WriteLine($"shot: {words[1]}");
                break;
            case "quit":
                return;
            default:
                Console.WriteLine($"unknown command: {words[0]}");
                break;
        }
    }
    catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
    {
        Console.WriteLine($"bad command: {line}");
    }

    // This runs after every command, failed ones included, so the next command sees finished work.
    Settle();
}

// Lets what a command started finish: the main thread's queue and the work it hands on.
static void Settle()
{
    HeadlessPlatform.WaitIdle();
    // The pause between the two idle waits gives work handed on by the first batch time to reach
    // the queue, so the second wait also covers it.
    Thread.Sleep(300);
    HeadlessPlatform.WaitIdle();
}
