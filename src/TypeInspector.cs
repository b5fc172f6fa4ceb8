using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PrivoTro.DragonFire
{
	public static class TypeInspector
	{
		/// <summary> The concrete classes of the game's assembly that derive from baseType, in the assembly's order.
		/// A type this runtime cannot load (a generic struct of explicit layout) is left out.</summary>
		public static IEnumerable<Type> GetSubclassesOf(Type baseType)
		{
			Type[] types;
			try
			{
				types = baseType.Assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types.Where(t => t != null).ToArray();
			}
			return types.Where(t => t.IsClass && !t.IsAbstract && t.IsSubclassOf(baseType));
		}
	}
}
