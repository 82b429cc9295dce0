/*
 * Lazily created shared state for one race scene. It holds the character and player lists, the
 * item id lists with a reactive count, the coin and time properties, loaded gear and distance
 * models, and race settings. Other components read it through Instance, for example the pit
 * controller reads player and pitBoundModel. DoNotForgetToSetField supplies the player, the time
 * property and the starting items. Dispose clears the lists and drops the instance, so the next
 * Instance access builds a fresh object.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;

public class GameSceneData : Disposable
{
    static GameSceneData instance;
    public readonly List<EntityCharacter> allCharacters = new List<EntityCharacter>();
    public readonly List<EntityCharacter> allPlayers = new List<EntityCharacter>();
    public readonly List<int> itemList = new List<int>();
    public readonly List<int> npcItemList = new List<int>();
    public readonly List<EntityCharacter> orderedCharacters = new List<EntityCharacter>();
    public readonly List<EntityCharacter> orderedPlayers = new List<EntityCharacter>();
    /// <summary>
    /// Readonly, and created in the constructor rather than at the declaration.
    /// </summary>
    public readonly List<RankingModel> rankingModels;

    public PCharacter player;

    public readonly ReactiveProperty<int> coinProperty = new ReactiveProperty<int>(0);
    public readonly ReactiveProperty<int> itemCountProperty = new ReactiveProperty<int>(0);
    public ReactiveProperty<int> gameTimeProperty;

    public int offlineMonobitViewID = 0;
    public bool isOfflineSinglePlayMode = true;

    // selected machine ID
    public int selectedMachineId;
    //-----------------------------
    // Marker sprite loader.
    //-----------------------------
    public SpriteLoader hudMarkerSpriteLoader = null;
    public SpriteLoader itemSpriteLoader = null;
    public SpriteLoader dropItemSpriteLoader = null;

    //-----------------------------
    // Json data
    //-----------------------------
    public GearMaxSpeedRatioModel[] gear5models;
    public GearMaxSpeedRatioModel[] gear3models;
    public GearMaxSpeedRatioModel[] automodels;
    public GearSpeedPenaltyModel[] gearSpeedPenaltyModels;
    public GearChisouPenltyModel[] gearChisouPenaltyModels;

    public bool isReadyToStart = false;
    public int gameStartTime;

    public PlayerDistanceModel playerDistanceModel;
    public PitBoundModel pitBoundModel;

    public float goalPositionX;

    /// <summary>
    /// The private constructor means Instance is the only way to get an object.
    /// </summary>
    GameSceneData() : base()
    {
        rankingModels = new List<RankingModel>();
    }

    public static GameSceneData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameSceneData();
            }
            return instance;
        }
    }

    /// <summary>
    /// After Dispose, Instance returns a new object, so any reference kept from before points at
    /// the cleared one.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();

        allCharacters.Clear();
        itemList.Clear();
        orderedCharacters.Clear();
        rankingModels.Clear();

        allPlayers.Clear();
        orderedPlayers.Clear();
        npcItemList.Clear();

        instance = null;
    }

    /// <summary>
    /// Appends to the existing lists rather than replacing them. It also raises itemCountProperty
    /// through AddItems.
    /// </summary>
    public void DoNotForgetToSetField(PCharacter player, ReactiveProperty<int> gameTimeProperty, IEnumerable<int> itemlist, IEnumerable<int> ncpItemList)
    {
        this.player = player;
        this.gameTimeProperty = gameTimeProperty;
        this.npcItemList.AddRange(ncpItemList);
        AddItems(itemlist);
    }

    public void AddItems(IEnumerable<int> itemids)
    {
        this.itemList.AddRange(itemids);
        // The count grows by the number of ids passed. For example, three ids raise it from 2 to
        // 5. itemids is enumerated twice: once here and once by AddRange.
        this.itemCountProperty.Value += itemids.Count();
    }

    public void AddItem(int itemid)
    {
        // Id 0 is ignored and does not change the count.
        if (itemid != 0)
        {
            this.itemList.Add(itemid);
            this.itemCountProperty.Value++;
        }
    }

    public void RemoveItem(int itemid)
    {
        if (this.itemList.Contains(itemid))
        {
            // List.Remove drops only the first occurrence, so the count falls by one even when the
            // id appears several times. An absent id changes nothing.
            this.itemList.Remove(itemid);
            this.itemCountProperty.Value--;
        }
    }
}
