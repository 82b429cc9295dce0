/*
 * Shared display constants and extension methods that split an eMapObject value into its category
 * bits and its type bits using mask4category.
 */
using System;
using UnityEngine;

public static class MyConst
{
	public readonly static Int32[] ParticleSize = { 1, 2, 3 };

	/// <summary>
	/// string.Format patterns that wrap text in rich-text color tags.
	/// </summary>
	public const String Green = "<color=green>{0}</color>";
	public const String Red = "<color=red>{0}</color>";
}

public static class eMapObjectUtil
{
	public static eMapObject GetCategory (this eMapObject self)
	{
		return self & eMapObject.mask4category;
	}

	public static eMapObject GetMyType (this eMapObject self)
	{
		// Clearing the category bits leaves the type bits, so GetCategory and GetMyType together
		// give back the original value.
		return self & (~eMapObject.mask4category);
	}
}
