/*
 * Finds by reflection each type in the loaded assemblies that carries a given attribute declared
 * on itself, and caches that list per attribute. Refresh drops the whole cache, so the next
 * GetTypes rescans; RequireAssembly records an assembly and then refreshes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public class Types {
    static Dictionary<Type, List<Type>> _types = new Dictionary<Type, List<Type>>();
	static Dictionary<Assembly, bool> _requiredAssemblies = new Dictionary<Assembly, bool>();

	public static List<Type> GetTypes(Type attribute) {
		if(!_types.ContainsKey(attribute)) {
			_types[attribute] = AppDomain.CurrentDomain.GetAssemblies().SelectMany(asm=>asm.GetTypes()).Where(tp=>tp.IsDefined(attribute, false)).ToList();
		}
		
		return _types[attribute];
	}
	
	public static void RequireAssembly(Assembly asm) {
		_requiredAssemblies[asm] = true;
		Refresh();
	}
	
	public static void Refresh() {
		_types = new Dictionary<Type, List<Type>>();
	}
}

public static class TypeHelper {
	public static T Attribute<T>(this Type tp) where T : Attribute {
		return System.Attribute.GetCustomAttribute(tp, typeof(T)) as T;
	}
	
	/// <summary>
	/// Members and parameters are asked directly, and any other object through its runtime type;
	/// each branch returns a new default T when none is found, so the result is never null.
	/// </summary>
	public static T Attribute<T>(this object o) where T : Attribute, new() {
		if(o is MemberInfo) {
			T at = (T)(o as MemberInfo).GetCustomAttributes(typeof(T), false).FirstOrDefault();
			if(at == null) at = new T();
			return at;
		} else if(o is ParameterInfo) {
			T at = (T)(o as ParameterInfo).GetCustomAttributes(typeof(T), false).FirstOrDefault();
			if(at == null) at = new T();
			return at;
		} else {
			T at = (o.GetType()).Attribute<T>();
			if(at == null) at = new T();
			return at;
		}
	}
}
