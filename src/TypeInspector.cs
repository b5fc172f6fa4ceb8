using System;
using System.Collections.Generic;
using System.Linq;

namespace PrivoTro.DragonFire
{
	public static class TypeInspector
	{
		/// <summary> The concrete classes of the game's assembly that derive from baseType, in the assembly's order.</summary>
		public static IEnumerable<Type> GetSubclassesOf(Type baseType)
		{
			return baseType.Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && t.IsSubclassOf(baseType));
		}
	}
}
