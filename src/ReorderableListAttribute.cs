/*
 * Property attribute carrying an optional name, which is null when the parameterless constructor
 * is used.
 */
using UnityEngine;


public class ReorderableListAttribute : PropertyAttribute
{
	public string attributeName;

	public ReorderableListAttribute()
	{
		this.attributeName = null;
	}

	public ReorderableListAttribute(string name)
	{
		this.attributeName = name;
	}
}
