// Does the Android host's part for the app: a device whose home folder is named on the command
// line, the app's process started on it, then one user command a line from standard input, the
// screen printed after each. The commands are listed in the README.
using System;
using System.IO;
using Android.Runtime;
using Device;
using PriteLix.Engagement.ClientApp;

if (args.Length < 1)
{
	Console.Error.WriteLine("usage: Example <device home folder>");
	return 2;
}
var home = Path.GetFullPath(args[0]);
Directory.CreateDirectory(Path.Combine(home, "Documents"));
Environment.SetEnvironmentVariable("HOME", home);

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
