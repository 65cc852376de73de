using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

/// <summary>
/// Stand-in for the CUGuiButtonData of a prefab or scene that is not written: the engine's blank of a
/// CUGuiButtonData is made as this one class derived from it. A prefab's button data holds the identifier its
/// logic tells the button by. The code that asks for the blank names it: where the class of the first method up
/// the stack outside the engine and the runtime compares, in its own OnUGuiButtonReleased, exactly one string
/// that it uses nowhere else (so no element it looks up is named so), the blank holds that identifier
/// (CProfilePicSelectionComponent's picture entries: "ProfilePicSelected"); else it stays empty, as a blank's
/// strings are, and the click comes under the object's name. A copy gets the original's identifier
/// (Instantiate copies the serialized fields after the constructor).
/// </summary>
public class CUGuiBlankButtonData : CUGuiButtonData
{
	public CUGuiBlankButtonData()
	{
		m_ButtonIdentifier = IdentifierOfAskingClass();
	}

	private static string IdentifierOfAskingClass()
	{
		foreach (StackFrame frame in new StackTrace().GetFrames())
		{
			MethodBase method = frame.GetMethod();
			Type type = method == null ? null : method.DeclaringType;
			if (type == null || type == typeof(CUGuiBlankButtonData) || type.Assembly == typeof(object).Assembly || type.Assembly == typeof(UnityEngine.Object).Assembly)
			{
				continue;
			}
			while (type.DeclaringType != null)
			{
				type = type.DeclaringType;
			}
			MethodInfo handler = type.GetMethod(nameof(CLogicUGui.OnUGuiButtonReleased), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (handler == null)
			{
				return null;
			}
			List<string> compared = Literals(handler, true);
			if (compared.Count != 1)
			{
				return null;
			}
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			List<MethodBase> methods = new List<MethodBase>(type.GetMethods(all));
			methods.AddRange(type.GetConstructors(all));
			int uses = 0;
			foreach (MethodBase m in methods)
			{
				uses += Literals(m, false).FindAll(_S => _S == compared[0]).Count;
			}
			return uses == 1 ? compared[0] : null;
		}
		return null;
	}

	/// <summary>
	/// The string literals (ldstr) of a method's code; with _bCompared only those compared at once (string ==, Equals).
	/// </summary>
	private static List<string> Literals(MethodBase _Method, bool _bCompared)
	{
		List<string> found = new List<string>();
		MethodBody body = _Method.GetMethodBody();
		byte[] il = body == null ? new byte[0] : body.GetILAsByteArray();
		for (int i = 0; i + 5 <= il.Length; i++)
		{
			string literal = il[i] == 0x72 ? Resolve(() => _Method.Module.ResolveString(BitConverter.ToInt32(il, i + 1))) : null;
			if (literal == null)
			{
				continue;
			}
			MethodBase next = i + 10 <= il.Length && il[i + 5] == 0x28 ? Resolve(() => _Method.Module.ResolveMethod(BitConverter.ToInt32(il, i + 6))) : null;
			if (!_bCompared || (next != null && next.DeclaringType == typeof(string) && (next.Name == "op_Equality" || next.Name == "Equals")))
			{
				found.Add(literal);
			}
		}
		return found;
	}

	private static T Resolve<T>(Func<T> _Resolve) where T : class
	{
		try
		{
			return _Resolve();
		}
		catch (ArgumentException)
		{
			return null;
		}
	}
}
