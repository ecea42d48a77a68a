// The stand-in phone's console: loads the app assembly (argument 1, default EcoManageAndroid.dll next to
// this program), boots it on a Device whose data folder (argument 2, default ecomanage-phone in the temp
// folder) is the app's HOME, prints the screen, then answers one command a line on stdin until `quit`.
using System;
using System.IO;
using System.Reflection;
using Android;

var app = args.Length > 0 ? Path.GetFullPath(args[0]) : Path.Combine(AppContext.BaseDirectory, "EcoManageAndroid.dll");
var device = new Device(args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "ecomanage-phone"));
device.Boot(Assembly.LoadFrom(app));
Console.WriteLine(device.Screen());
for (var line = Console.ReadLine(); line != null && line.Trim() != "quit"; line = Console.ReadLine())
	if (line.Trim() != "")
		Console.WriteLine(device.Command(line));
