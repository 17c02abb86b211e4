// Stand-in for System.Configuration.Install.ManagedInstallerClass, which Mono
// leaves unimplemented (its InstallHelper throws NotImplementedException).
// It hands on to Mono's Installer, InstallContext and RunInstallerAttribute.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace System.Configuration.Install {
	public class ManagedInstallerClass {
		public static void InstallHelper(string[] args) {
			List<string> options = new List<string>();
			List<string> assemblies = new List<string>();
			foreach (string arg in args) {
				if (arg.StartsWith("/") || arg.StartsWith("-"))
					options.Add(arg.Substring(1));
				else
					assemblies.Add(arg);
			}
			if (assemblies.Count == 0)
				throw new ArgumentException("An assembly to install or uninstall is needed on the command line.");

			InstallContext context = new InstallContext(null, options.ToArray());
			bool uninstall = context.Parameters.ContainsKey("u") || context.Parameters.ContainsKey("uninstall");
			foreach (string path in assemblies) {
				foreach (Type type in Assembly.LoadFrom(path).GetExportedTypes()) {
					RunInstallerAttribute run = (RunInstallerAttribute) Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
					if (type.IsAbstract || !type.IsSubclassOf(typeof(Installer)) || run == null || !run.RunInstaller)
						continue;
					Installer installer = (Installer) Activator.CreateInstance(type);
					installer.Context = context;
					if (uninstall) {
						// Uninstall gets null, not a state kept from Install. .NET Framework's
						// InstallHelper saves that state in an .InstallState file and hands it
						// back on uninstall.
						installer.Uninstall(null);
						continue;
					}
					IDictionary state = new Hashtable();
					try {
						installer.Install(state);
					}
					catch (Exception ex) {
						installer.Rollback(state);
						throw new InvalidOperationException("Installing " + path + " failed: " + ex.Message, ex);
					}
					installer.Commit(state);
				}
			}
		}
	}
}
