using System;

public static class Program {
	public static int Main (string[] args) {
		Console.WriteLine("The start is not written yet.");
		return 0;
	}
}
