/*
 * Static game tuning values, resource and JSON paths, network property keys and UI constants. Path
 * constants are built at compile time from private folder prefixes. Resources-relative forms have
 * no Assets/Resources part, while RelativeToProject forms include it. Format patterns zero-pad
 * their number: {0:0000} turns 7 into 0007, and {0:00} turns 3 into 03.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MySetting
{
	public const float MaxDashDuration = 0.625f; // 5.0f/8.0f
	public const float DashSpeedMultiplier = 3.5f;
	public const float StaminaHpDescrease = 1.0f;

	public const float MagmaDamage = 1.2f;
	public const float GroundDamage = 1.3f;

	public const float GoBackDuration = 2.0f;
	public const float GoBackDistance = 20.0f;

	public const float PitInRecoveryTime = 5.0f;

	public const float BigTime = 5.0f;

	public const int SelectablePlayerCount = 8;

	public const float StopInterval = 6.0f;
	public const float CharacterYIntervalOnStart = 3.5f;
	public const int PlayerIndexOnStartChecker = 2;

	public const float SecondsWipeWindowHideAfter = 2.0f;
	public const float WipeWindowTimeOut = 10.0f;

	public const float ItemDropRatio = 0.8f;

	public const float TerrainTopBorder = 42.0f;

	public const float NetTimePlacedOnTerrain = 30.0f;
	public const float NetSpeedDecreaseTime = 3.0f;
	public const float NetSpeedDecreaseMultiplier = 0.3f;
	public const float CharacterSmokeInterval = 0.1f;
	public const float MissileSmokeInterval = 0.1f;

	/// <summary>
	/// Terrains not listed here have no entry, so a lookup for them finds nothing.
	/// </summary>
	public readonly static Dictionary<eTerrain, eFx> Terrain2DiggigFx = new Dictionary<eTerrain, eFx> {
			{eTerrain.suna, eFx.fx_dig_1},
			{eTerrain.tsuchi, eFx.fx_dig_2},
			{eTerrain.nendo, eFx.fx_dig_3},
			{eTerrain.magma, eFx.fx_dig_4}
		};

	public const String __Resources__PathOnlyRelativeToProject = "Assets/__Resources__/Materials/";
	const String PrefabPathOnly = "Prefabs/";
	const String AtlasPathOnly = "AtlasOnRealTime/";
	const String JsonPathOnly = "Json/";
	/// <summary>
	/// Private prefix for project-relative prefab paths; the public MapObjects, Fx, Ana and Others
	/// constants add a subfolder to it.
	/// </summary>
	const String PrefabPathOnlyRelativeToProject = "Assets/Resources/Prefabs/";
	const String JsonPathOnlyRelativeToProject = "Assets/Resources/Json/";
	public const String AtlasMarkerPath = AtlasPathOnly + "MarkerAtlasNew";
	public const String AtlasItemPath = AtlasPathOnly + "ItemiconAtlas";
	public const String AtlasDropItemPath = AtlasPathOnly + "DropItem";

	public const String HudMachineSpriteNameFormat = "marker_{0}_{1}";
	public const String DropItemSpriteNameFormat = "drop_{0}";
	/// <summary>
	/// For example, character id 12 gives CharacterData0012.json.
	/// </summary>
	public const String CharacterJson = "CharacterData{0:0000}.json";
	public const String CameraJson = "CameraData.json";

	public const String CameraJsonPath = JsonPathOnly + CameraJson;
	public const String CharacterJsonPathFormat = JsonPathOnly + CharacterJson;
	/// <summary>
	/// Two-digit slot number, so slot 3 gives Json/TreasureSlot03.json.
	/// </summary>
	public const String TreasureSlotJsonPathFormat = JsonPathOnly + "TreasureSlot{0:00}.json";
	public const String MapObjectJsonPathFormat = JsonPathOnly + "MapObjectData{0:0000}.json";

	public const String CameraJsonPathRelativeToProject = JsonPathOnlyRelativeToProject + CameraJson;
	public const String CharacterJsonPathFormatRelativeToProject = JsonPathOnlyRelativeToProject + CharacterJson;
	public const String TereasureSlotJsonPathFormatRelativeToProject = JsonPathOnlyRelativeToProject + "TreasureSlot{0:00}.json";
	public const String MapObjectJsonPathFormatRelativeToProject = JsonPathOnlyRelativeToProject + "MapObjectData{0:0000}.json";
	public const String PlayerDistanceJsonPathFormatRelativeToProject = JsonPathOnlyRelativeToProject + "PlayerDistanceData.json";
	public const String MiscJsonPathFormatRelativeToProject = JsonPathOnlyRelativeToProject + "Misc.json";

	public const String GameEntryCharacterPath = PrefabPathOnly + "Machines/GameEntryCharacter";
	public const String PCharacterPath = PrefabPathOnly + "Machines/PCharacter";
	public const String NPCharacterPath = PrefabPathOnly + "Machines/NPCharacter";
	public const String FbxPrefabPathOnly = PrefabPathOnly + "Machines/FBXPrefab/";

	public const String UIPathOnly = PrefabPathOnly + "UI/";
	public const String UISubPathOnly = UIPathOnly + "SubUI/";

	/// <summary>
	/// For example, terrain 1 gives Prefabs/Terrains/Terrain0001.
	/// </summary>
	public const String TerrainPathFormat = PrefabPathOnly + "Terrains/Terrain{0:0000}";

	public const String MapObjectsPathOnly = PrefabPathOnly + "MapObjects/";
	public const String MapObjectsPathOnlyRelativeToProject = PrefabPathOnlyRelativeToProject + "MapObjects/";

	public const String FxPathOnly = PrefabPathOnly + "Fx/";
	public const String FxPathOnlyRelativeToProject = PrefabPathOnlyRelativeToProject + "Fx/";

	public const String AnaPathOnly = PrefabPathOnly + "Ana/";
	public const String AnaPathOnlyRelativeToProject = PrefabPathOnlyRelativeToProject + "Ana/";

	public const String OthersPathOnly = PrefabPathOnly + "Others/";
	public const String OthersPathOnlyRelativeToProject = PrefabPathOnlyRelativeToProject + "Others/";


	public const int MaxPlayerCount = 8;
	/// <summary>
	/// Initial value of GlobalData.life before saved data is loaded.
	/// </summary>
	public const int DefaultLifeNum = 6;
	public const float CharacterLockDistanceAfterGoal = 50.0f;

	/// <summary>
	/// Short key names used for room properties.
	/// </summary>
	public const string RoomKeyName = "rn";
	public const string RoomKeyPassword = "pw";
	public const string RoomKeyCourse = "rc";
	public const string RoomKeyTime = "t";

	/// <summary>
	/// Short key name used for a player status property.
	/// </summary>
	public const string PlayerKeyStatus = "s";
	public const string SoundManagerPath = "Prefabs/Sound/SoundManager";
	//JSON URL
	public const string JsonURL = "http://data-host.example/mmgg/json/";
	/// <summary>
	/// These URL forms share the base URL above, and the character one takes a four-digit id like
	/// the local file name.
	/// </summary>
	public const string CharacterJsonURL = JsonURL + "CharacterData{0:0000}.json";
	public const string CameraJsonURL = JsonURL + "CameraData.json";

	public const string Gear0JsonURL = JsonURL + "Gear0.json";
	public const string Gear3JsonURL = JsonURL + "Gear3.json";
	public const string Gear5JsonURL = JsonURL + "Gear5.json";
	public const string GearAccelTerrainAdjJsonURL = JsonURL + "GearChisouPenalty.json";
	public const string GearAccelSpeedAdjJsonURL = JsonURL + "GearSpeedPenalty.json";


	/// <summary>
	/// Compared as a squared distance, so 6 corresponds to a distance of about 2.45 units.
	/// </summary>
	public const float DigSoundPlaySqrDistance = 6.0f;
	public const int MaxSEReuseCount = 4;

	//カメラの演出の調整値
	public const float CamSpeedZoomPingpongValue = 1.4f;
    /// <summary>
    /// TacoMeter 最大値
    /// </summary>
    public const float TacoMeterMax = 8000f;
    /// <summary>
    /// エンジンSEのピッチ調整
    /// </summary>
    public const float EngineSEPitchMax = 1.0f;

	public static readonly Vector2 TacoMeterAngleMinMax = new Vector2 (90f, -50f);

	public const float TacoMeterNormalizedValMaxDelta = 0.09f;

	public const int NPCMachineIDStart = 1000;

	public const string Manual_URL = "http://studio.example/mogmog/manual.html";
	public const string PrivacyPolicy_URL = "http://studio.example/privacy.html";

	public const float ShortCourseDistance = 2500;
	public const float LongCourseDistance = 6800;

	public readonly static Color DisableMulColor = new Color (0.2f, 0.2f, 0.2f);

	/// <summary>
	/// Course indices that can be chosen.
	/// </summary>
	public readonly static int[] SelectableCouse = { 0, 2, 4, 6 };

	/// <summary>
	/// One string used as both the room name and the password.
	/// </summary>
	public const String FreeBattle_RoomNameAndPass = "_FREE_";

	public const int OnGUIFontSize = 42;

	public const float CountDownTime = 3.0f;
	/// <summary>
	/// Count-down length in seconds for free battle; other games use CountDownTime.
	/// </summary>
	public const float CountDownTime_FreeBattle = 30.0f;
	public const float DebugDamageLogShowingTime = 15.0f;

	//--------------
	// モグラのmachineIDは2
	//--------------
	public const int DefaultMachineID = 2;
}
