namespace FensaNor.Example
{
using System;
using System.Linq;
using System.Threading;

using FensaNor.API;
using FensaNor.Data;
using Newtonsoft.Json;

/// <summary>
/// Calls every public call of FeedbackFramework and prints what each gives back.
/// Arguments: NAME EMAIL "DESCRIPTION" [FILE...]
/// </summary>
internal static class Program
{
    private static void Main(string[] args)
    {
        var framework = new FeedbackFramework();
        Console.WriteLine("LoadSystemInfo: " + framework.LoadSystemInfo());
        Console.WriteLine("LoadLogs: " + framework.LoadLogs());
        Console.WriteLine("LoadPreferences: " + framework.LoadPreferences());

        framework.SaveForm(new FeedbackFormData { UserName = args[0], Email = args[1], Description = args[2] });
        Console.WriteLine("LoadForm: " + JsonConvert.SerializeObject(framework.LoadForm(), Formatting.Indented));

        var completed = new ManualResetEvent(false);
        framework.SendReportCompleted += (sender, e) =>
        {
            Console.WriteLine("SendReportCompleted: Cancelled = " + e.Cancelled);
            completed.Set();
        };
        try
        {
            framework.SendReport(args[0], args[1], args[2], (int)FeedbackTypes.BugReport, 5, args.Skip(3).ToList());
            if (!completed.WaitOne(TimeSpan.FromSeconds(5)))
            {
                Console.WriteLine("SendReportCompleted: not raised within 5 seconds");
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("SendReport threw " + ex.GetType().Name + ": " + ex.Message);
        }

        framework.CancelSendingFeedback();
        Console.WriteLine("CancelSendingFeedback: done");
    }
}
}
