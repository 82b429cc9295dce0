/*
 * Serializable layout of placed map objects plus a far position. Every field is private and
 * serialized, and is read through get-only properties, so only the constructors and Unity
 * serialization set the values.
 */
using System;
using UnityEngine;

[Serializable]
public struct MapObjectModel
{
	[SerializeField]
	MapObjectModel.ObjectModel[] oms;
	public MapObjectModel.ObjectModel[] objectModels{
		get
		{
			return this.oms;
		}
	}

	[SerializeField]
	Vector3 f;
	public Vector3 farPosition{
		get
		{
			return this.f;
		}
	}

	public MapObjectModel(MapObjectModel.ObjectModel[] objectModls, Vector3 farPosition)
	{
		this.oms = objectModls;
		this.f = farPosition;
	}

	[Serializable]
	public struct ObjectModel
	{
		[SerializeField]
		private eMapObject ie;

		[SerializeField]
		Vector3 p;
		public eMapObject mapObjectEnum
		{
			get
			{
				return this.ie;
			}
		}
		public UnityEngine.Vector3 position{
			get
			{
				return this.p;
			}
		}

		[SerializeField]
		float s;
		public float scalex{
			get
			{
				return this.s;
			}
		}
		[SerializeField]
		float r;
		public float eulerz{
			get
			{
				return this.r;
			}
		}

		/// <summary>
		/// Each entry holds an object kind, a position, an x scale and a z Euler angle.
		/// </summary>
		public ObjectModel(eMapObject itemenum, Vector3 position, float scalex, float eulerz)
		{
			this.ie = itemenum;
			this.p = position;
			this.s = scalex;
			this.r = eulerz;
		}
	}
}
