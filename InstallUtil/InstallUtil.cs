using System;
using System.Configuration.Install;

namespace System.Configuration {
	/// <summary>
	/// A command-line utility for installing assemblies.
	/// See InstallContext class for command-line syntax.
	/// </summary>
	public class InstallUtil {
        public static int Main(string[] args) {
            int result = 0;
            try {
                ManagedInstallerClass.InstallHelper(args);
            } 
            catch (SystemException ex) {
                Console.WriteLine(ex.Message);
                // Exit code 1 marks failure; exceptions not derived from SystemException are not
                // caught here and escape Main.
                result = 1;
            }
            return result;
        }
	}
}
