/*
 * Reflection helpers that read, write or test a member of any object by name, looked up on its
 * runtime type.
 */
using System.Reflection;

//===========================================================================
// ObjectExt
//---------------------------------------------------------------------------
// *[C#_EXT] BASE OBJECT EXT
// **SET SPECIFIC PROPERTY ON DATA OBJECT
//===========================================================================

namespace PriveLio
{
	public static class ObjectExt
	{
		public static void SetPropValue<T>(this object src, string propName, T val)
		{
			// GetProperty without binding flags finds only public properties; an unknown name
			// gives null, so SetValue then throws NullReferenceException.
			var prop = src.GetType().GetProperty (propName);
			prop.SetValue (src, val, null);
		}

		public static void SetFieldValue<T>(this object src, string fieldName, T val)
		{
			// Unlike the property helpers, this also finds non-public instance fields.
			src.GetType ().GetField (fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue (src, val);
		}

		public static bool HasProperty(this object src, string propName)
		{
			var prop = src.GetType ().GetProperty (propName);
			// Lets callers check a name before the getter or setter, which throw when it is
			// missing.
			return prop != null;
		}

		public static T GetPropValue<T>(this object src, string propName)
		{
			var prop = src.GetType ().GetProperty (propName);
			return (T)prop.GetValue (src, null);
		}
	}
}
