// The phone stand-in's start program: starts the app's launcher activity on the phone
// (stubs/Android/Phone.cs) and types each line of standard input on it; at the end of input the
// app is closed as Android closes it.
using System;
using System.Threading;
using StandIn;

var phone = new Phone(typeof(MusicalBells.App).Assembly, Console.Out);
new Thread(() =>
{
	string line;
	while ((line = Console.ReadLine()) != null)
		phone.Enter(line);
	phone.End();
}) { IsBackground = true }.Start();
phone.WaitForExit();
return phone.Crashed ? 1 : 0;
