class R { static void Main(){ System.Console.WriteLine(System.Diagnostics.Process.GetProcessesByName("Sleepy").Length + " " + System.Diagnostics.Process.GetProcessesByName("Sleepy.exe").Length); } }
