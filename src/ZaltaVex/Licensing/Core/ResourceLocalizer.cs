using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;

namespace ZaltaVex.Licensing.Core {
internal sealed partial class ResourceLocalizer
{
	/// <summary>
	/// Keyed by assembly hash code. A value is either a ResourceManager or a plain object meaning
	/// the assembly has no matching resource, so it is never scanned again.
	/// </summary>
	internal Hashtable		ResourceManagers;
	/// <summary>
	/// Searched after the stack frames, in registration order.
	/// </summary>
	internal readonly List<Assembly> SearchAssemblies;
	internal string BaseResourceName;

	/// <summary>
	/// <para>
	/// Initializes a new instance of the <see cref="ResourceLocalizer"/> class.
	/// </para>
	/// </summary>
	public ResourceLocalizer()
	{
			ResourceManagers = new Hashtable();
			SearchAssemblies = new List<Assembly>();
	}

	/// <summary>
	/// <para>
	/// Initializes a new instance of the <see cref="ResourceLocalizer"/> class.
	/// </para>
	/// </summary>
	public ResourceLocalizer(string resourceName)
	{
			ResourceManagers = new Hashtable();
			SearchAssemblies = new List<Assembly>();

		this.BaseResourceName = resourceName;
	}

		/// <summary>
		/// <para>
		/// Default resource name.
		/// </para>
		/// </summary>
		public string ResourceBaseName
		{
			get { return BaseResourceName; }
		}

	/// <summary>
	/// A NullReferenceException during lookup yields the key text unformatted.
	/// </summary>
	private string LookupResourceString(string text, System.Diagnostics.StackTrace trace, bool wholeTrace, object[] param)
	{
		try
		{
			return LookupResourceStringCore(text, trace, wholeTrace, param);
		}
		catch (NullReferenceException) { }
		return text;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private string LookupResourceStringCore(string text, System.Diagnostics.StackTrace trace, bool wholeTrace, object[] param)
	{
		StackFrame[]	stack = trace.GetFrames();
		// In case we can't get the stack for any reason
		if (trace == null || stack == null)
			return text;
		// When wholeTrace is false, only frame 0 is searched.
		int					topframes = (wholeTrace ? trace.FrameCount : 1);

		// The first frame of the stack tells us what assembly is sending this, so set the main
		// assembly accordingly
		Assembly		caller = GetAssemblyFromStackIndex(stack, 0);
		string			name = GetName(caller);

		string			full = text;

		// This is the list of assemblies in the trace for which we have looked up resources
		ArrayList		tried = new ArrayList();

		// We want the most recently added one first, and we'll end with the main assembly
		for (int n = topframes - 1; n >= 0; n--)
		{
			Assembly		found = null;
			found = GetAssemblyFromStackIndex(stack, n);

			// If an assembly can't be determined for this item on the stack, skip it
			if (found == null)
				continue;
			// Hash codes are recorded so each assembly is searched once per lookup.
			if (tried.Contains(found.GetHashCode()))
				continue;
			tried.Add(found.GetHashCode());


			string		foundname = found.FullName;

			// Dynamic assemblies and those whose names start with the prefixes from the string
			// table are never searched.
			if (found is System.Reflection.Emit.AssemblyBuilder
				|| found.GetType().Name == "WinFormsAssemblyBuilder"
				|| foundname.StartsWith(LicenseStrings.GetString(477))
				|| foundname.StartsWith(LicenseStrings.GetString(737))
				|| foundname.StartsWith(LicenseStrings.GetString(738))
				|| foundname.StartsWith(LicenseStrings.GetString(739)))
				continue;

			// The first assembly that yields a string wins.
			full = LookupResourceString(text, caller, found, name, param);
			if (full != null)
				return full;
		}

		foreach (Assembly ancestor in SearchAssemblies)
		{
			full = LookupResourceString(text, caller, ancestor, name, param);
			if (full != null)
				return full;
		}

		// We didn't find the resource, so just return the base string
		if (text != null && param != null && param.Length > 0)
			return String.Format(text, param);
		return text;
	}

	/// <summary>
	/// Resource names are tried in this order: the base name, then the caller's name (only when the
	/// caller differs), then the searched assembly's own name. FindResourceManager caches the first
	/// match, so later lookups for that assembly reuse it whatever name is asked for.
	/// </summary>
	private string LookupResourceString(string text, Assembly caller, Assembly matched, string callerName, object[] param)
	{
		ResourceManager	res;

		// See if we have a resource for this assembly
		object		found = ResourceManagers[matched.GetHashCode()];
		if (found == null)
		{
			res = FindResourceManager(BaseResourceName, matched);

			// Try the name registered for the caller
			if (res == null && caller != null && caller != matched)
				res = FindResourceManager(callerName, matched);

			// Try the resource named after the assembly name
			if (res == null)
				res = FindResourceManager(GetName(matched), matched);

			// No resource, so mark this assembly as not found, and return
			if (res == null)
			{
				ResourceManagers[matched.GetHashCode()] = new object();
				return null;
			}
		}
		else
		{
			res = found as ResourceManager;
			if (res == null)	// No resource
				return null;
		}

		// There is a resource, so try to find it

		string			s;
		try
		{
			s = res.GetString(text);
		}
		catch (System.IO.FileNotFoundException)
		{
			return null;
		}
		catch (System.Resources.MissingManifestResourceException)
		{
			return null;
		}
		catch (System.Exception)
		{
			return null;
		}


		// A value equal to the key counts as not found, so the search goes on to the next
		// assembly.
		if (s == text || s == null)
			return null;

		// There is a match, so format it if necessary and return it

		if (param == null || param.Length == 0)
			return s;

		return String.Format(s, param);
	}

	private static string GetName(Assembly assembly)
	{
		string		name = assembly.FullName;
		name = name.Substring(0, name.IndexOf(',')).Trim();

		name = name.Replace(' ', '_');

		return name;
	}

	private static Assembly GetAssemblyFromStackIndex(StackFrame[] stack, int index)
	{
		Assembly		found = null;

		try
		{
			MethodBase		method = stack[index].GetMethod();
			if (method == null || method.DeclaringType == null)
				return null;
			found = method.DeclaringType.Assembly;
		}
		catch {}

		return found;
	}

	/// <summary>
	/// Skips frames that belong to this assembly or have no assembly, and advances index past them.
	/// Returns null once the stack is exhausted.
	/// </summary>
	private static Assembly GetAssemblyFromStack(StackFrame[] stack, ref int index)
	{
		Assembly		found = null;
		Assembly		thisAssembly = Assembly.GetExecutingAssembly();

		while (index < stack.Length)
		{
			found = GetAssemblyFromStackIndex(stack, index);
			if (found == null || found == thisAssembly)
				index++;
			else
				return found;
		}
		return null;
	}

	/// <summary>
	/// 10 is the length of ".resources". The match is a case-insensitive suffix, so "Strings"
	/// matches "Charts.Strings.resources", whose base name "Charts.Strings" is used. The first
	/// match wins and is cached for the assembly.
	/// </summary>
	private ResourceManager FindResourceManager(string name, Assembly caller)
	{
		ResourceManager		res = null;

		foreach (string resName in caller.GetManifestResourceNames())
		{
			if (resName.Length - 10 < name.Length)	// .resources
				continue;

			if (String.Compare(resName, resName.Length - name.Length - 10, name, 0, name.Length, true) == 0)
			{
				res = new ResourceManager(resName.Substring(0, resName.Length - 10), caller);
				ResourceManagers[caller.GetHashCode()] = res;
				break;
			}
		}
		return res;
	}

	/// <summary>
	/// Looks up all string resources in the object specified
	/// with the parameter list specified.
	/// </summary>
	public void LocalizeObject(object target, bool replace, bool wholeTrace, params object[] param)
	{
		ArrayList				already = new ArrayList();
		LookupResourceStrings(target, replace, wholeTrace, already, null, param);
	}

	/// <summary>
	/// ArrayList.Contains compares with Equals, so objects that compare equal count as visited. A
	/// string member is a key only if it starts with '#' and has another character. It is written
	/// back only when the lookup returns something other than the key.
	/// </summary>
	private void LookupResourceStrings(object curobj, bool replace, bool wholeTrace, ArrayList already, string name, object[] param)
	{
		// Make sure we don't do this to the same object multiple times in the case of a cyclic reference
		if (curobj == null || already.Contains(curobj))
			return;
		already.Add(curobj);

		MemberInfo[]		mi = curobj.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.GetProperty);
		object[]			x = new object[0];
		foreach (MemberInfo m in mi)
		{
			PropertyInfo		pi = m as PropertyInfo;
			if (pi != null)
			{
				if (!pi.CanRead)
				{
					continue;
				}

				// Only public instance strings that are both readable and writable are localized;
				// an indexer has no value to read without an index.
				if (pi.PropertyType == typeof(string) && pi.CanWrite && pi.CanRead && pi.GetIndexParameters().Length == 0)
				{
					string		s = pi.GetValue(curobj, x) as string;
					if (s is string && s.Length > 1 && s[0] == '#')
					{
						string		n = s.Substring(1);
						s = LookupResourceString(n, replace, param);
						if (s != n)
							pi.SetValue(curobj, s, x);
					}
				}

				continue;
			}

			FieldInfo		fi = m as FieldInfo;
			if (fi != null)
			{
				if (fi.FieldType == typeof(string))
				{
					string		s = fi.GetValue(curobj) as string;
					if (s is string && s.Length > 1 && s[0] == '#')
					{
						string		n = s.Substring(1);
						s = LookupResourceString(n, replace, param);
						if (s != n)
							fi.SetValue(curobj, s);
					}
				}

				continue;
			}
		}

		// Child objects are visited only when wholeTrace is set. Both public entry points pass a
		// null name, so no type filter applies.
		if (!wholeTrace)
			return;

		foreach (MemberInfo m in mi)
		{
			PropertyInfo		pi = m as PropertyInfo;
			if (pi != null)
			{
				if (!pi.CanRead)
					continue;
				if (pi.PropertyType.IsValueType || pi.PropertyType == typeof(string))
					continue;

				try
				{
					object		subobj = pi.GetValue(curobj, x);
					// Getter exceptions are swallowed, and children are always walked with
					// wholeTrace true.
					LookupResourceStrings(replace, already, name, param, subobj);
				}
				catch {}
			}

			FieldInfo		fi = m as FieldInfo;
			if (fi != null)
			{
				if (fi.FieldType.IsValueType || fi.FieldType == typeof(string))
					continue;

				try
				{
					object		subobj = fi.GetValue(curobj);
					LookupResourceStrings(replace, already, name, param, subobj);
				}
				catch {}
			}
		}
	}

	/// <summary>
	/// For a collection, only its elements are visited. The collection object's own string members
	/// are not localized here.
	/// </summary>
	private void LookupResourceStrings(bool replace, ArrayList already, string name, object[] param, object curobj)
	{
		if (curobj is System.Collections.IEnumerable)
		{
			foreach (object subsubobj in (System.Collections.IEnumerable)curobj)
			{
				if (curobj != null)
				{
					if (name == null || IsObjectType(curobj.GetType(), name))
						LookupResourceStrings(subsubobj, replace, true, already, name, param);
				}
			}
		}
		else if (curobj != null)
		{
			if (name == null || IsObjectType(curobj.GetType(), name))
				LookupResourceStrings(curobj, replace, true, already, name, param);
		}
	}

	/// <summary>
	/// Walks base types but stops before object, so "Object" never matches.
	/// </summary>
	private static bool IsObjectType(Type type, string name)
	{
		while (type != null)
		{
			if (type.Name == name)
				return true;
			type = type.BaseType;
			if (type == typeof(object))
				break;
		}
		return false;
	}

	/// <summary>
	/// Looks up all string resources in the <see cref="System.Windows.Forms.Control"/> object specified
	/// with the parameter list specified.
	/// </summary>
	public void LocalizeControl(System.Windows.Forms.Control target, bool replace, bool wholeTrace, params object[] param)
	{
		ArrayList		already = new ArrayList();
		LookupResourceStrings(target, replace, wholeTrace, already, null, param);
	}

	public static bool IsLocalizationKey(string text)
	{
		if (text != null && text.Length > 1 && text[0] == '#')
			return true;
		return false;
	}

	/// <summary>
	/// Adds an assembly as a secondary source to search for resource strings.
	/// </summary>
	public bool RegisterAssembly(System.Reflection.Assembly assembly, string resourceName)
	{
		// A null resourceName falls back to the base name. On success the cache entry is
		// overwritten, including an earlier "not found" marker. Registering twice adds the
		// assembly to the search list twice.
		ResourceManager		res = this.FindResourceManager(resourceName ?? BaseResourceName, assembly);
		if (res == null)
			return false;

		ResourceManagers[assembly.GetHashCode()] = res;
		SearchAssemblies.Add(assembly);
		return true;
	}
}
}
