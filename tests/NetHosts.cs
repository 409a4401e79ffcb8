// The project's own test hosts: network namespaces hov1, hov2 (10.77.0.2, .3) on a bridge whose
// address in this machine's namespace is 10.77.0.1; removed again on Dispose, even after a failure.
using System;
using System.Diagnostics;
using Xunit;

public sealed class NetHosts : IDisposable
{
	public const string strBROADCAST = "10.77.0.255";
	public const string strSERVERADDRESS = "10.77.0.1";

	public NetHosts()
	{
		// a namespace goes when its last process has: wait for the links of an earlier run to go
		for (int i = 0; i < 50; i++)
		{
			Dispose();
			if (Ip("link show hovv1", false) != 0 && Ip("link show hovv2", false) != 0)
				break;
			System.Threading.Thread.Sleep(100);
		}
		Ip("link add hovbr type bridge");
		// "brd +" derives the broadcast from the /24, which is the address the tests announce to.
		Ip("addr add 10.77.0.1/24 brd + dev hovbr");
		Ip("link set hovbr up");
		for (int n = 1; n <= 2; n++)
		{
			Ip("netns add hov" + n);
			// One end of each pair stays here on the bridge. The other moves into namespace n as
			// eth0, with host address n + 1.
			Ip("link add hovv" + n + " type veth peer name eth0 netns hov" + n);
			Ip("link set hovv" + n + " master hovbr up");
			Ip("netns exec hov" + n + " ip addr add 10.77.0." + (n + 1) + "/24 brd + dev eth0");
			Ip("netns exec hov" + n + " ip link set eth0 up");
			Ip("netns exec hov" + n + " ip link set lo up");
		}
	}

	public static string Prefix(int n) { return "ip netns exec hov" + n; }

	private static int Ip(string strArgs, bool bCheck = true)
	{
		Process p = Process.Start(new ProcessStartInfo("ip", strArgs) { RedirectStandardError = true, UseShellExecute = false });
		// Stderr is read to the end before waiting, so a failing command cannot block on a full
		// pipe.
		p.StandardError.ReadToEnd();
		p.WaitForExit();
		if (bCheck) Assert.True(p.ExitCode == 0, "ip " + strArgs + " failed");
		return p.ExitCode;
	}

	public void Dispose()
	{
		// No step is checked, so this runs on a partial setup and runs twice without failing.
		Ip("netns del hov1", false);
		Ip("netns del hov2", false);
		Ip("link del hovv1", false);
		Ip("link del hovv2", false);
		Ip("link del hovbr", false);
	}

	// Ends a copy started in a namespace, with its children
	public static void End(Process p)
	{
		// Kill(true) ends the whole tree: the bash, the ip netns exec and the dotnet beneath it.
		// Otherwise the namespace would outlive the test.
		if (!p.HasExited) p.Kill(true);
		p.WaitForExit();
	}
}
