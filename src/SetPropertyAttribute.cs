/*
 * Attaches a name and a writable dirty flag to a serialized field.
 */
using UnityEngine;
public class SetPropertyAttribute : PropertyAttribute
{
	public string Name { get; private set; }
	public bool IsDirty { get; set; }
	public SetPropertyAttribute(string name)
	{
		this.Name = name;
	}
}
