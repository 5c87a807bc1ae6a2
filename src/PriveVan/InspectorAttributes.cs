using System.Reflection;
using UnityEngine;

namespace PriveVan
{
	/// <summary>
	/// Marks a field the editor tooling fills with the component of its type on the same object.
	/// Fill does that for every marked field (what the tooling does before the scene is saved).
	/// </summary>
	public class GetComponentAttribute : PropertyAttribute
	{
		public static void Fill(Component target)
		{
			foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (field.IsDefined(typeof(GetComponentAttribute), true))
				{
					field.SetValue(target, target.GetComponent(field.FieldType));
				}
			}
		}
	}

	/// <summary>
	/// Shows a field in the inspector without letting it be edited.
	/// </summary>
	public class ReadOnlyAttribute : PropertyAttribute
	{
	}
}
