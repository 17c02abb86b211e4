/*
 * Starts InstallUtil.exe as a child mono process from the repository root. It checks the exit
 * code, the standard output and the file that the sample installer writes. Paths are relative to
 * the root and built from this test's own output folder, so both projects must be built in the
 * same configuration.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// Runs the built InstallUtil.exe under Mono, as a user would, on the built SampleInstaller.dll.
public class InstallUtilTests {
	static readonly DirectoryInfo output = new DirectoryInfo(AppContext.BaseDirectory);
	/// <summary>
	/// The output folder sits at root/tests/bin/config/framework, so its parent names the
	/// configuration and four parents up is the root.
	/// </summary>
	static readonly string config = output.Parent.Name;
	static readonly string root = output.Parent.Parent.Parent.Parent.FullName;
	static readonly string sample = Path.Combine("tests", "SampleInstaller", "bin", config, "net48", "SampleInstaller.dll");

	static int Run(out string stdout, params string[] args) {
		ProcessStartInfo start = new ProcessStartInfo("mono") { WorkingDirectory = root, RedirectStandardOutput = true };
		start.ArgumentList.Add(Path.Combine("InstallUtil", "bin", config, "net48", "InstallUtil.exe"));
		foreach (string arg in args)
			start.ArgumentList.Add(arg);
		using Process process = Process.Start(start);
		// A one-minute limit makes a hung InstallUtil fail the test instead of blocking it.
		Assert.True(process.WaitForExit(60000), "InstallUtil did not end");
		stdout = process.StandardOutput.ReadToEnd();
		return process.ExitCode;
	}

	[Fact]
	public void InstallsThenUninstalls() {
		string target = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Assert.Equal(0, Run(out _, sample, "/Target=" + target));
		Assert.True(File.Exists(target));
		Assert.Equal(0, Run(out _, "/u", sample, "/Target=" + target));
		Assert.False(File.Exists(target));
	}

	[Fact]
	public void ReportsBadCommandLinesAndFailedInstalls() {
		Assert.Equal(1, Run(out string stdout));
		Assert.Contains("An assembly to install or uninstall is needed", stdout);
		// An assembly path that does not load also ends with exit code 1.
		Assert.Equal(1, Run(out _, "missing.dll"));
		// without /Target the sample's Install throws: rolled back and reported with the assembly's name
		Assert.Equal(1, Run(out stdout, sample));
		Assert.Contains("Installing " + sample + " failed", stdout);
	}
}
