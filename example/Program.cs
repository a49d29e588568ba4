// Does the Android host's part for the app: a device whose home folder is named on the command
// line, the app pointed at the hub named after it (host:port, in the Development environment),
// the app's process started on it, then one user command a line from standard input, the screen
// printed after each. The commands are listed in the README.
using System;
using System.IO;
using Android.Runtime;
using Device;
using PriteLix.Engagement.ClientApp;
using PriteLix.Engagement.Common;

if (args.Length < 1)
{
	Console.Error.WriteLine("usage: Example <device home folder> [hub host:port]");
	return 2;
}
var home = Path.GetFullPath(args[0]);
Directory.CreateDirectory(Path.Combine(home, "Documents"));
System.Environment.SetEnvironmentVariable("HOME", home);
if (args.Length > 1)
{
	Configuration.Environment = PriteLix.Engagement.Common.Environment.Development;
	Configuration.HapiDomain_DEV_ENVIRONMENT = args[1];
}

Run(() => Host.Launch(new MyApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)));
string line;
while ((line = Console.ReadLine()) != null)
{
	if (line.Trim().Length > 0)
		Run(() => Host.Command(line));
}
return 0;

static void Run(Action action)
{
	try
	{
		action();
	}
	catch (Exception ex)
	{
		Console.WriteLine("error: " + ex.Message);
	}
	Console.Write(Host.Screen());
}
