/*
 * Hard-codes the project's layer, scene and sorting layer numbers as integer constants. Layers
 * gives each layer's index and a matching bit mask, Scenes gives scene indices, and SortingLayers
 * gives sorting layer ids. The values stay correct only while the project settings they copy are
 * unchanged.
 */
namespace UnityConstants {
    public static class Layers {
        public const int Default = 0;
        public const int TransparentFX = 1;
        public const int Ignore_Raycast = 2;
        public const int Water = 4;
        public const int UI = 5;
        public const int DrawHole = 8;
        public const int Ground = 9;
        public const int Terrain = 10;
        public const int BottomEdge = 11;
        public const int Net = 12;
        public const int Obstacle = 13;
        public const int Missile = 14;
        public const int Ground_Character = 15;
        public const int Character = 16;
        public const int PhysicsHole = 17;
        public const int Item = 18;
        public const int Reserve = 19;
        public const int TerrainMagma = 20;
        public const int EmergencyPitEdge = 21;
        public const int EmergencyPit = 22;
        public const int OnlyWipeVisible = 23;

        /// <summary>
        /// Each mask is 1 shifted left by the index of the same-named layer, for APIs that take a
        /// layer bit mask, and masks combine with |. Example: GroundMask | CharacterMask is 512 +
        /// 65536 = 66048, which selects layers 9 and 16.
        /// </summary>
        public const int DefaultMask = 1 << 0;
        public const int TransparentFXMask = 1 << 1;
        public const int Ignore_RaycastMask = 1 << 2;
        public const int WaterMask = 1 << 4;
        public const int UIMask = 1 << 5;
        public const int DrawHoleMask = 1 << 8;
        public const int GroundMask = 1 << 9;
        public const int TerrainMask = 1 << 10;
        public const int BottomEdgeMask = 1 << 11;
        public const int NetMask = 1 << 12;
        public const int ObstacleMask = 1 << 13;
        public const int MissileMask = 1 << 14;
        public const int Ground_CharacterMask = 1 << 15;
        public const int CharacterMask = 1 << 16;
        public const int PhysicsHoleMask = 1 << 17;
        public const int ItemMask = 1 << 18;
        public const int ReserveMask = 1 << 19;
        public const int TerrainMagmaMask = 1 << 20;
        public const int EmergencyPitEdgeMask = 1 << 21;
        public const int EmergencyPitMask = 1 << 22;
        public const int OnlyWipeVisibleMask = 1 << 23;
    }

    /// <summary>
    /// Scene numbers 0 to 8; an index names the right scene only while the scene list keeps this
    /// order.
    /// </summary>
    public static class Scenes {
        public const int TitleScene = 0;
        public const int PlayerSceneNew = 1;
        public const int PlayerScene = 2;
        public const int GameScene = 3;
        public const int GameEntryScene = 4;
        public const int GameEntrySceneNew = 5;
        public const int SceneBridgeScene = 6;
        public const int DebugSettings = 7;
        public const int OptionScene = 8;
    }

    /// <summary>
    /// Sorting layer ids are identifiers rather than draw order, which is why they can be large or
    /// negative; Default is 0.
    /// </summary>
    public static class SortingLayers {
        public const int Back = 152879509;
        public const int Ground = 673337955;
        public const int Default = 0;
        public const int MapObject = -1507119509;
    }
}
