using System;
using System.Reflection;
using System.Runtime.Serialization;

/// <summary>
/// Resolves the types of a save file in the game's own assembly, so that files written by
/// another build of the game still load. Names it cannot resolve there are left to the
/// formatter.
/// </summary>
public sealed class VersionDeserializationBinder : SerializationBinder
{
	static VersionDeserializationBinder()
	{
		AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
	}

	public override Type BindToType(string assemblyName, string typeName)
	{
		return Type.GetType(typeName + ", " + Assembly.GetExecutingAssembly().FullName);
	}
}
