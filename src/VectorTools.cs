/*
 * Parses text such as "(1,2,3)" or "1,2,3" into a Vector3.
 */
using System;
using UnityEngine;

public static class VectorTools
{
	static public Vector3 StringToVector3(string str)
	{
		if (str == null || str.Length  < 2)
			throw new FormatException();
		
		// Strips one pair of enclosing parentheses and recurses; "()" then fails the length check.
		// float.Parse uses the current culture and throws when a part is malformed.
		if (str[0] == '(' && str[str.Length - 1] == ')')
			return StringToVector3(str.Substring(1 , str.Length - 2 ));


		Vector3 v = Vector3.zero;
		var results = str.Split (new char[] { ',' });
		
		if (results.Length != 3)
			throw new FormatException ("Can not convert string " + str + " to UnityEngine.Vector3");
		v.x = float.Parse (results [0]);
		v.y = float.Parse (results [1]);
		v.z = float.Parse (results [2]);
		
		return v;
	}
}
