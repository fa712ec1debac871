// Stand-in for the Android API (Mono.Android): Android.Print. A print job prints a line with its name.
#pragma warning disable CS1591

namespace Android.Print
{
	public class PrintDocumentAdapter : Java.Lang.Object
	{
	}

	public class PrintAttributes : Java.Lang.Object
	{
	}

	public class PrintManager : Java.Lang.Object
	{
		public void Print (string printJobName, PrintDocumentAdapter documentAdapter, PrintAttributes? attributes) =>
			Console.WriteLine ($"[print] {printJobName}");
	}
}
