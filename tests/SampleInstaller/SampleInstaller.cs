using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;

namespace SampleInstaller {
	/// <summary>
	/// Writes a line into the file named by its Target parameter on install,
	/// and deletes that file on uninstall.
	/// </summary>
	[RunInstaller(true)]
	public class SampleInstaller : Installer {
		public override void Install(IDictionary stateSaver) {
			base.Install(stateSaver);
			// Without /Target the path is null and this throws, which is the failed install the
			// tests expect.
			File.AppendAllText(Context.Parameters["Target"], "installed" + Environment.NewLine);
		}

		public override void Uninstall(IDictionary savedState) {
			base.Uninstall(savedState);
			File.Delete(Context.Parameters["Target"]);
		}
	}
}
