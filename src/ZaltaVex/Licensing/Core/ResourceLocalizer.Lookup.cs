using System.Diagnostics;

namespace ZaltaVex.Licensing.Core {
internal sealed partial class ResourceLocalizer
{
	/// <summary>
	/// Looks up the string for a key in the resources of the assemblies that called in, or of
	/// the registered ones, formatted with param; the key itself when none has it. The frames of
	/// this library are skipped, so the search starts at the assembly that asked. With replace,
	/// every assembly on the stack may supply the string; without, only that one and the
	/// registered ones.
	/// </summary>
	public string LookupResourceString(string text, bool replace, params object[] param)
	{
		StackTrace trace = new StackTrace();
		int index = 0;
		GetAssemblyFromStack(trace.GetFrames(), ref index);
		return LookupResourceString(text, new StackTrace(index, false), replace, param);
	}
}
}
