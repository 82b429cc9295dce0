/*
 * Serializable pairing of a ground type and a terrain-and-map-objects number, set together by the
 * constructor.
 */
using System;
using Random = UnityEngine.Random;
using UnityEngine;

[Serializable]
public struct MapModel
{
	public eGroundType groundType;

	public int terrainAndMapObjectsNumber;

	public MapModel(eGroundType groundType, int terrainNumber)
	{
		this.groundType = groundType;
		this.terrainAndMapObjectsNumber = terrainNumber;
	}
}
