// Stand-in for Android's part: the system that launches the app's MainActivity on a 720 x 1280 px
// phone screen, runs its main thread, prints the screen whenever the main queue falls idle, and
// turns standard input into touches and keys, one command a line:
//   tap TEXT | tap X Y | type TEXT | back | wait MS | quit
// It ends when the activity finishes or the input ends.
// `Host --barcode DIGITS FILE` only writes an EAN-13 barcode of DIGITS as a binary PGM image (for ANDROID_CAMERA_IMAGE).
#pragma warning disable CS1591

using System.Text.RegularExpressions;
using Android.App;
using Android.Views;
using BraleNia.Droid;

if (args is ["--barcode", var digits, var file])
{
	var matrix = new ZXing.OneD.EAN13Writer ().encode (digits, ZXing.BarcodeFormat.EAN_13, 400, 200, new Dictionary<ZXing.EncodeHintType, object> { [ZXing.EncodeHintType.MARGIN] = 20 });
	using var pgm = File.Create (file);
	pgm.Write (System.Text.Encoding.ASCII.GetBytes ($"P5\n{matrix.Width} {matrix.Height}\n255\n"));
	for (int y = 0; y < matrix.Height; y++)
		for (int x = 0; x < matrix.Width; x++)
			pgm.WriteByte (matrix[x, y] ? (byte) 0 : (byte) 255);
	return 0;
}
if (string.IsNullOrEmpty (Environment.GetEnvironmentVariable ("ANDROID_DATA_DIR")))
	Environment.SetEnvironmentVariable ("ANDROID_DATA_DIR", Path.Combine (Path.GetTempPath (), "bralenia-host-data"));
Application.PackageNameValue = "com.example.bralenia";
Application.Context = new Application ();

// A page takes no touches for 400 ms after it opens (APage.LockUI): idle means 500 ms quiet.
// An animation (the Sell page's 6 s countdown) never lets the queue fall quiet: the screen is shown after 2 s.
var ins = new Instrumentation (720, 1280) { QuietMillis = 500, TimeoutMillis = 2000 };
var activity = ins.StartActivitySync<MainActivity> ();
PrintScreen ();
while (!activity.IsFinishing && Console.ReadLine () is { } line)
{
	line = line.Trim ();
	Console.WriteLine ($"> {line}");
	if (line == "quit")
		break;
	if (Regex.Match (line, @"^tap (\d+) (\d+)$") is { Success: true } xy)
		ins.Tap (int.Parse (xy.Groups[1].Value), int.Parse (xy.Groups[2].Value));
	else if (line.StartsWith ("tap "))
	{
		var text = line[4..];
		var texts = ins.GetScreenTexts ();
		if ((texts.FirstOrDefault (t => t.Text.Trim () == text) ?? texts.FirstOrDefault (t => t.Text.Contains (text, StringComparison.OrdinalIgnoreCase))) is { } hit)
			ins.Tap (hit.CenterX, hit.CenterY);
		else
			Console.WriteLine ($"(no text \"{text}\" on the screen)");
	}
	else if (line.StartsWith ("type "))
	{
		if (!ins.SendStringSync (line[5..]))
			Console.WriteLine ("(no field has focus)");
	}
	else if (line == "back")
		ins.SendKeyDownUpSync (Keycode.Back);
	else if (line.StartsWith ("wait ") && int.TryParse (line[5..], out var ms))
		ins.RunFor (ms);
	else if (line.Length > 0)
		Console.WriteLine ("(commands: tap TEXT | tap X Y | type TEXT | back | wait MS | quit)");
	if (!activity.IsFinishing)
		PrintScreen ();
}
if (activity.IsFinishing)
{
	ins.WaitForIdleSync ();
	Console.WriteLine ("[activity finished]");
}
return 0;

void PrintScreen ()
{
	if (!ins.WaitForIdleSync ())
		Console.WriteLine ("(the main queue is still busy)");
	Console.WriteLine ("---- screen ----");
	foreach (var t in ins.GetScreenTexts ())
		Console.WriteLine ($"{t.X},{t.Y} {t.Width}x{t.Height}{(t.Editable ? " [field]" : "")}{(t.Focused ? " [focused]" : "")} {t.Text.ReplaceLineEndings ("\\n")}");
	Console.WriteLine ("----------------");
}
