// The stand-in phone's console: boots the app assembly (argument 2, default EcoManageAndroid.dll next to
// this program) on a Device whose data folder (argument 1, default ecomanage-phone in the temp folder) is
// the app's HOME, prints the screen, then answers one command a line on stdin until `quit`.
using System;
using System.IO;
using System.Reflection;
using Android;

var device = new Device(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "ecomanage-phone"));
device.Boot(Assembly.LoadFrom(args.Length > 1 ? Path.GetFullPath(args[1]) : Path.Combine(AppContext.BaseDirectory, "EcoManageAndroid.dll")));
Console.WriteLine(device.Screen());
for (var line = Console.ReadLine(); line != null && line.Trim() != "quit"; line = Console.ReadLine())
	if (line.Trim() != "")
		Console.WriteLine(device.Command(line));
