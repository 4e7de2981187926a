// Stand-in for Stan's Assets "Android Native" AndroidMessage (a native message dialog with an OK
// button): prints the dialog as "[Google Play] dialog: <title>: <message>".
using System;

public class AndroidMessage
{
	public static AndroidMessage Create(string title, string message)
	{
		Console.WriteLine("[Google Play] dialog: " + title + ": " + message);
		return new AndroidMessage();
	}
}
