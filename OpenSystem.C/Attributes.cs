using System;

namespace OpenSystem.C {

	// Marks a class whose static members are one C module's globals.
	[AttributeUsage (AttributeTargets.Class)]
	public sealed class ModuleScopeAttribute : Attribute
	{
	}

	// Marks a function as another name of the function it names.
	[AttributeUsage (AttributeTargets.Method)]
	public sealed class StrongAliasForAttribute : Attribute
	{
		/// <summary>
		/// The name is not stored by this attribute.
		/// </summary>
		public StrongAliasForAttribute (string name)
		{
		}
	}

	// Marks a function that the module runs when it is first acquired.
	[AttributeUsage (AttributeTargets.Method)]
	public sealed class InitializerAttribute : Attribute
	{
	}
}
