/*
 * Drives every NPC from one place. It waits, gives each NPC random parameters, then every 0.1 s
 * surveys the scene and pushes what each NPC senses into its NPCharacter component. Start parses
 * trap positions into AvoidTraps from a JSON text asset chosen by the terrain's name. Update runs
 * a small state machine (Initial, Wait, Survey) timed by TimeCounter and TickCounter. In Survey
 * each NPC gets three 8-bit masks, for nets and traps, players and other NPCs. Alongside them go
 * the position of the last neighbour found in sector 3, the bearing and distance to the camera
 * rig, and a race rank by x position.
 */
using UnityEngine;

using System.Collections.Generic;

public class NPCRegulator : ManagedUpdateMonobitBehaviour
{
    const bool LOGS_OUTPUT = false;

    /// <summary>
    /// Seconds between surveys. Survey consumes TickCounter in steps of this size rather than
    /// resetting it.
    /// </summary>
    const float REACTION_TIME = 0.10f;
    /// <summary>
    /// Base detection radii for nets and traps, players, and other NPCs. Each sector's limit is the
    /// base radius times that sector's RANGE factor: 25 × 0.5 = 12.5, 25 × 0.379 = 9.475 and 25 ×
    /// 1.0 = 25 are the literal limits in the Survey switches. Likewise 20 gives 10, 7.58, 20 and
    /// 15 gives 7.5, 5.685, 15.
    /// </summary>
    const float RADIUS_O = 25.0f;
    const float RADIUS_P = 20.0f;
    const float RADIUS_N = 15.0f;

    /// <summary>
    /// Sector edges in degrees. SimpleDirection uses the W values as boundaries, so sectors 1 and 5
    /// are 60° wide, 3 and 7 are 30° wide, and 2, 4, 6 and 8 are 45° wide. Sector 1 wraps across
    /// 0°/360°.
    /// </summary>
    const float ANGLE_1 = 0.0f;
    const float ANGLE_1W = 30.0f;
    const float ANGLE_2 = 60.0f;
    const float ANGLE_2W = 75.0f;
    const float ANGLE_3 = 90.0f;
    const float ANGLE_3W = 105.0f;
    const float ANGLE_4 = 120.0f;
    const float ANGLE_4W = 150.0f;
    const float ANGLE_5 = 180.0f;
    const float ANGLE_5W = 210.0f;
    const float ANGLE_6 = 240.0f;
    const float ANGLE_6W = 255.0f;
    const float ANGLE_7 = 270.0f;
    const float ANGLE_7W = 285.0f;
    const float ANGLE_8 = 300.0f;
    const float ANGLE_8W = 330.0f;
    const float ANGLE_9 = 360.0f;

    /// <summary>
    /// Per-sector radius factors in sector order: 0.5 for sectors 1 and 5, 1.0 for 3 and 7, and
    /// 0.379 for the diagonal sectors.
    /// </summary>
    const float RANGE_1 = 0.5f;
    const float RANGE_2 = 0.379f;
    const float RANGE_3 = 1.0f;
    const float RANGE_4 = 0.379f;
    const float RANGE_5 = 0.5f;
    const float RANGE_6 = 0.379f;
    const float RANGE_7 = 1.0f;
    const float RANGE_8 = 0.379f;

    /// <summary>
    /// Sent to NPCharacter in place of a coordinate when the matching sector-3 bit is clear, and
    /// returned by GetDirection for coincident points. Since 0 is also a real coordinate and
    /// bearing, the mask bit is what tells the cases apart.
    /// </summary>
    const float UNDEFINED_FLOAT = 0.0f;

    /// <summary>
    /// Replaced in Start by the local start time, formatted as yyyyMMdd-HHmmss.
    /// </summary>
    string FileName = "19700101-000000";

    enum States
    {
        Initial,
        Wait,
        Survey,
        Reserve,
    };

    /// <summary>
    /// Held as an int and compared against cast States values. Begins in Initial.
    /// </summary>
    int StateNumber = (int)States.Initial;
    /// <summary>
    /// TimeCounter holds seconds spent in the current state and is zeroed on each transition.
    /// TickCounter accumulates time toward the next survey. All counters advance at the end of
    /// Update.
    /// </summary>
    float TimeCounter = 0.0f;
    float TickCounter = 0.0f;
    float WaitCounter = 0.0f;

    public GameObject CamerasParent;
    public GameObject PlayersParent;
    public GameObject NPCsParent;
    public GameObject ObjectsParent;
    public GameObject TerrainsParent;

    /// <summary>
    /// Recomputed every survey. PlayerCounter counts live players, TotalCounter counts live players
    /// plus live NPCs, and RankingCounter holds the rank of the NPC being processed.
    /// </summary>
    int PlayerCounter = 0;
    int TotalCounter = 0;
    int RankingCounter = 0;

    /// <summary>
    /// PMembers and NPCMembers are filled once when leaving Initial, and destroyed entries then
    /// compare equal to null and are skipped. ObjectsMembers is rebuilt each survey. AvoidTraps
    /// holds {x, y} pairs parsed in Start.
    /// </summary>
    List<GameObject> PMembers = new List<GameObject>();
    List<GameObject> NPCMembers = new List<GameObject>();
    List<GameObject> ObjectsMembers = new List<GameObject>();
    List<float[]> AvoidTraps = new List<float[]>();


    /// <summary>
    /// Wraps a bearing by one turn into [0, 360): -30 becomes 330 and 400 becomes 40. Inputs
    /// outside [-360, 720) come back still out of range.
    /// </summary>
    float ClipDirection360(float direction)
    {
        if (direction < 0.0f)
        {
            return ANGLE_9 + direction;
        }
        else if (direction >= ANGLE_9)
        {
            return direction - ANGLE_9;
        }
        return direction;
    }

    /// <summary>
    /// Maps a bearing into [-180, 180) by shifting it half a turn, wrapping, and shifting back. For
    /// example, 270 becomes 450, then 90, then -90.
    /// </summary>
    float ClipDirection180(float direction)
    {
        direction = ClipDirection360(direction);

        direction += ANGLE_5;
        if (direction >= ANGLE_9)
        {
            direction -= ANGLE_9;
        }
        return direction - ANGLE_5;
    }

    // (x2, y2) から見た (x1, y1) の向き
    float GetDirection(float x1, float y1, float x2, float y2)
    {
        if (x2 - x1 == 0.0f && y2 - y1 == 0.0f) { return UNDEFINED_FLOAT; }
        // The result is 0 when the first point lies toward -y of the second, 90 toward -x, 180
        // toward +y and 270 toward +x. Example: (0,0) seen from (10,0) gives atan2(0, -10) = π;
        // (π/2 − π) in degrees is −90, plus 180 gives 90. Survey passes the NPC as the first
        // point, so 90 means the neighbour has the greater x.
        return ClipDirection360(((Mathf.PI / 2.0f) - Mathf.Atan2((y1 - y2), (x1 - x2))) * Mathf.Rad2Deg + ANGLE_5);
    }

    // 地点 (x1, y1) と 地点 (x2, y2) の距離
    float GetLength(float x1, float y1, float x2, float y2)
    {
        return Mathf.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
    }

    /// <summary>
    /// Buckets a bearing into sectors 1–8 using the W edges, with [330, 360) folded back into
    /// sector 1. Any value outside [0, 360), such as NaN, fails every test and yields 0, which
    /// Survey ignores.
    /// </summary>
    int SimpleDirection(float direction)
    {
        if (direction >= ANGLE_1 && direction < ANGLE_1W) { return 1; }
        if (direction >= ANGLE_1W && direction < ANGLE_2W) { return 2; }
        if (direction >= ANGLE_2W && direction < ANGLE_3W) { return 3; }
        if (direction >= ANGLE_3W && direction < ANGLE_4W) { return 4; }
        if (direction >= ANGLE_4W && direction < ANGLE_5W) { return 5; }
        if (direction >= ANGLE_5W && direction < ANGLE_6W) { return 6; }
        if (direction >= ANGLE_6W && direction < ANGLE_7W) { return 7; }
        if (direction >= ANGLE_7W && direction < ANGLE_8W) { return 8; }
        if (direction >= ANGLE_8W && direction < ANGLE_9) { return 1; }
        return 0;
    }

    /// <summary>
    /// Logs only when LOGS_OUTPUT is true, and that flag is a compile-time constant.
    /// </summary>
    public void DebugConsole(string name, string s)
    {
        if (LOGS_OUTPUT) { Debug.Log(name + " " + s); }
    }



    // Use this for initialization
    void Start()
    {
        // If no terrain name matches, TerrainData stays empty. Every IndexOf below then returns
        // -1, so the loop ends at once with AvoidTraps empty.
        string TerrainData = string.Empty;
        int[] TmpStrPos = new int[6];
        int PsndPos = 0;

        // Each field is zero-padded, so hour 9, minute 5, second 7 give 090507 after the dash.
        FileName = System.DateTime.Now.Year.ToString("D4") + System.DateTime.Now.Month.ToString("D2") + System.DateTime.Now.Day.ToString("D2") + "-" +
                   System.DateTime.Now.Hour.ToString("D2") + System.DateTime.Now.Minute.ToString("D2") + System.DateTime.Now.Second.ToString("D2");

        // Only the first child of TerrainsParent is examined. The break after the switch leaves
        // the loop whatever that child's name was.
        foreach (Transform t in TerrainsParent.transform)
        {
            switch (t.name)
            {
                case "Terrain2010(Clone)":
                    {
                        TerrainData = Resources.Load<TextAsset>("Json/MapObjectData2010").ToString();
                    }
                    break;

                case "Terrain2020(Clone)":
                    {
                        TerrainData = Resources.Load<TextAsset>("Json/MapObjectData2020").ToString();
                    }
                    break;

                case "Terrain2030(Clone)":
                    {
                        TerrainData = Resources.Load<TextAsset>("Json/MapObjectData2030").ToString();
                    }
                    break;

                case "Terrain2040(Clone)":
                    {
                        TerrainData = Resources.Load<TextAsset>("Json/MapObjectData2040").ToString();
                    }
                    break;

                default:
                    {
                    }
                    break;
            }
            break;
        }

        // Each pass finds the earliest of six record markers at or after PsndPos, then reads the
        // first "x" and "y" values after it. PsndPos ends on the "y": key, past the marker, so the
        // next pass finds a later record.
        for (; ; )
        {
            //"ie":513,"p":
            //"ie":521,"p":
            //"ie":522,"p":
            //"ie":523,"p":
            //"ie":520,"p":
            //"ie":514,"p":
            TmpStrPos[0] = TerrainData.IndexOf("\"ie\":513,\"p\":", PsndPos);
            TmpStrPos[1] = TerrainData.IndexOf("\"ie\":514,\"p\":", PsndPos);
            TmpStrPos[2] = TerrainData.IndexOf("\"ie\":520,\"p\":", PsndPos);
            TmpStrPos[3] = TerrainData.IndexOf("\"ie\":521,\"p\":", PsndPos);
            TmpStrPos[4] = TerrainData.IndexOf("\"ie\":522,\"p\":", PsndPos);
            TmpStrPos[5] = TerrainData.IndexOf("\"ie\":523,\"p\":", PsndPos);
            if (TmpStrPos[0] < 0 && TmpStrPos[1] < 0 &&
                TmpStrPos[2] < 0 && TmpStrPos[3] < 0 && TmpStrPos[4] < 0 && TmpStrPos[5] < 0)
            {
                PsndPos = -1;
            }
            else
            {
                // Missing markers (-1) are replaced by the largest found position so that Min
                // picks the earliest real one; this branch guarantees at least one is
                // non-negative. Example: {-1, 40, -1, 12, -1, -1} becomes {40, 40, 40, 12, 40,
                // 40}, so PsndPos is 12.
                if (TmpStrPos[0] < 0) { TmpStrPos[0] = Mathf.Max(TmpStrPos); }
                if (TmpStrPos[1] < 0) { TmpStrPos[1] = Mathf.Max(TmpStrPos); }
                if (TmpStrPos[2] < 0) { TmpStrPos[2] = Mathf.Max(TmpStrPos); }
                if (TmpStrPos[3] < 0) { TmpStrPos[3] = Mathf.Max(TmpStrPos); }
                if (TmpStrPos[4] < 0) { TmpStrPos[4] = Mathf.Max(TmpStrPos); }
                if (TmpStrPos[5] < 0) { TmpStrPos[5] = Mathf.Max(TmpStrPos); }
                PsndPos = Mathf.Min(TmpStrPos);
            }
            if (PsndPos < 0) { break; }

            // Searches from the marker, so this takes the first "x": key after it anywhere in the
            // text.
            PsndPos = TerrainData.IndexOf("\"x\":", PsndPos);
            if (PsndPos < 0) { break; }
            // The value runs from after "x": up to the next comma. A value that is the last field
            // before a closing brace would include the brace and make float.Parse throw.
            // The values are read with the invariant culture's '.' separator, whatever the locale.
            string stgX = TerrainData.Substring(PsndPos + 4, TerrainData.IndexOf(",", PsndPos) - PsndPos - 4);

            PsndPos = TerrainData.IndexOf("\"y\":", PsndPos);
            if (PsndPos < 0) { break; }
            // Same scheme as x: the value ends at the next comma after the "y": key.
            string stgY = TerrainData.Substring(PsndPos + 4, TerrainData.IndexOf(",", PsndPos) - PsndPos - 4);

            // Stored as {x, y}, and Survey reads index 0 and 1 in that order.
            float[] wrkTra = new float[2] { float.Parse(stgX, System.Globalization.CultureInfo.InvariantCulture), float.Parse(stgY, System.Globalization.CultureInfo.InvariantCulture) };
            AvoidTraps.Add(wrkTra);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Online, only the host runs this. Other clients return before the counters advance, so
        // their state machine never leaves Initial.
        if (NetworkService.isConnect && false == MonobitEngineBase.MonobitNetwork.isHost)
        {
            return;
        }
        float direction0;
        float length0;
        float targetX;
        float targetY;
        float direction1;
        float length1;
        float base0X;
        float base0Y;

        switch (StateNumber)
        {
            // After more than 3 s, snapshots the current children of PlayersParent and NPCsParent.
            // Characters added after this point are never surveyed or counted.
            case (int)States.Initial:
                {
                    if (TimeCounter > 3.0f)
                    {
                        foreach (Transform t in PlayersParent.transform) PMembers.Add(t.gameObject);
                        foreach (Transform t in NPCsParent.transform) NPCMembers.Add(t.gameObject);

                        for (int i = 0; i < NPCMembers.Count; i++)
                        {
                            // Random.Range with ints excludes its upper bound, so the first
                            // argument is 0–255. The float arguments are drawn from 0–1 and 3–7.
                            NPCMembers[i].GetComponent<NPCharacter>().SetParameter(Random.Range(0, 256), Random.Range(0.0f, 1.0f), Random.Range(3.0f, 7.0f));
                        }

                        TimeCounter = 0.0f;
                        StateNumber = (int)States.Wait;
                    }
                }
                break;
            case (int)States.Wait:
                {
                    // A further 4 s pause. TickCounter is zeroed on entry, so the first survey
                    // runs 0.1 s after Survey begins.
                    if (TimeCounter > 4.0f)
                    {
                        TickCounter = 0.0f;
                        TimeCounter = 0.0f;
                        StateNumber = (int)States.Survey;
                    }
                }
                break;
            case (int)States.Survey:
                {
                    // Subtracting the interval instead of zeroing keeps the cadence. With 0.25 s
                    // accumulated, a survey runs and 0.15 s carries over, so the next frame
                    // surveys again. At most one survey runs per frame.
                    if (TickCounter >= REACTION_TIME)
                    {
                        TickCounter -= REACTION_TIME;
                        PlayerCounter = 0;
                        TotalCounter = 0;
                        for (int i = 0; i < PMembers.Count; i++)
                        {
                            if (PMembers[i] != null)
                            {
                                PlayerCounter++;
                                TotalCounter++;
                            }
                        }
                        for (int i = 0; i < NPCMembers.Count; i++)
                        {
                            if (NPCMembers[i] != null)
                            {
                                TotalCounter++;
                            }
                        }
                        // Only children named "net(Clone)" count as obstacles. The list is rebuilt
                        // each survey, so nets added or removed since the last tick are reflected.
                        ObjectsMembers.Clear();
                        foreach (Transform t in ObjectsParent.transform)
                        {
                            switch (t.name)
                            {
                                case "net(Clone)":
                                    ObjectsMembers.Add(t.gameObject);
                                    break;
                                default:
                                    break;
                            }
                        }

                        for (int i = 0; i < NPCMembers.Count; i++)
                        {
                            // base0X/Y start at the NPC's own position but are passed on only when
                            // bit 0x0004 of MemObj is set, by which point they hold a neighbour's
                            // position.
                            if (NPCMembers[i] == null) { continue; }
                            int MemObj = 0;
                            base0X = NPCMembers[i].transform.position.x;
                            base0Y = NPCMembers[i].transform.position.y;

                            for (int j = 0; j < ObjectsMembers.Count; j++)
                            {
                                if (ObjectsMembers[j] != null)
                                {
                                    // Bearing of the NPC seen from the net. Sector 3 means the net
                                    // has greater x, 7 smaller x, 1 greater y and 5 smaller y.
                                    direction0 = GetDirection(NPCMembers[i].transform.position.x, NPCMembers[i].transform.position.y, ObjectsMembers[j].transform.position.x, ObjectsMembers[j].transform.position.y);
                                    length0 = GetLength(NPCMembers[i].transform.position.x, NPCMembers[i].transform.position.y, ObjectsMembers[j].transform.position.x, ObjectsMembers[j].transform.position.y);

                                    switch (SimpleDirection(direction0))
                                    {
                                        case 0:
                                            break;
                                        case 1:
                                            // Sector n sets bit 1 << (n-1), and only sector 3 also
                                            // records a position. If several nets qualify in
                                            // sector 3, the last in list order wins.
                                            if (length0 < 12.5f) { MemObj |= 0x0001; }
                                            break;
                                        case 2:
                                            if (length0 < 9.475f) { MemObj |= 0x0002; }
                                            break;
                                        case 3:
                                            if (length0 < RADIUS_O) { MemObj |= 0x0004; base0X = ObjectsMembers[j].transform.position.x; base0Y = ObjectsMembers[j].transform.position.y; }
                                            break;
                                        case 4:
                                            if (length0 < 9.475f) { MemObj |= 0x0008; }
                                            break;
                                        case 5:
                                            if (length0 < 12.5f) { MemObj |= 0x0010; }
                                            break;
                                        case 6:
                                            if (length0 < 9.475f) { MemObj |= 0x0020; }
                                            break;
                                        case 7:
                                            if (length0 < RADIUS_O) { MemObj |= 0x0040; }
                                            break;
                                        case 8:
                                            if (length0 < 9.475f) { MemObj |= 0x0080; }
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }

                            // Traps are tested after nets into the same MemObj, so a trap in
                            // sector 3 overrides a net's base0 position.
                            for (int j = 0; j < AvoidTraps.Count; j++)
                            {
                                direction0 = GetDirection(NPCMembers[i].transform.position.x, NPCMembers[i].transform.position.y, AvoidTraps[j][0], AvoidTraps[j][1]);
                                length0 = GetLength(NPCMembers[i].transform.position.x, NPCMembers[i].transform.position.y, AvoidTraps[j][0], AvoidTraps[j][1]);

                                switch (SimpleDirection(direction0))
                                {
                                    case 0:
                                        break;
                                    case 1:
                                        if (length0 < 12.5f) { MemObj |= 0x0001; }
                                        break;
                                    case 2:
                                        if (length0 < 9.475f) { MemObj |= 0x0002; }
                                        break;
                                    case 3:
                                        if (length0 < RADIUS_O) { MemObj |= 0x0004; base0X = AvoidTraps[j][0]; base0Y = AvoidTraps[j][1]; }
                                        break;
                                    case 4:
                                        if (length0 < 9.475f) { MemObj |= 0x0008; }
                                        break;
                                    case 5:
                                        if (length0 < 12.5f) { MemObj |= 0x0010; }
                                        break;
                                    case 6:
                                        if (length0 < 9.475f) { MemObj |= 0x0020; }
                                        break;
                                    case 7:
                                        if (length0 < RADIUS_O) { MemObj |= 0x0040; }
                                        break;
                                    case 8:
                                        if (length0 < 9.475f) { MemObj |= 0x0080; }
                                        break;
                                    default:
                                        break;
                                }
                            }

                            // The rank starts at the total count and drops by one for every live
                            // player or other NPC with a smaller x, so the NPC furthest toward +x
                            // gets 1. Example: 2 players and 3 NPCs give 5, and an NPC ahead of
                            // all 4 others ends at 1. Equal x does not decrement.
                            RankingCounter = TotalCounter;
                            int MemPly = 0;
                            targetX = NPCMembers[i].transform.position.x;
                            targetY = NPCMembers[i].transform.position.y;
                            for (int j = 0; j < PMembers.Count; j++)
                            {
                                if (PMembers[j] != null)
                                {
                                    direction1 = GetDirection(NPCMembers[i].transform.position.x, NPCMembers[i].transform.position.y, PMembers[j].transform.position.x, PMembers[j].transform.position.y);
                                    length1 = GetLength(NPCMembers[i].transform.position.x, NPCMembers[i].transform.position.y, PMembers[j].transform.position.x, PMembers[j].transform.position.y);

                                    switch (SimpleDirection(direction1))
                                    {
                                        case 0:
                                            break;
                                        case 1:
                                            if (length1 < 10.0f) { MemPly |= 0x0001; }
                                            break;
                                        case 2:
                                            if (length1 < 7.58f) { MemPly |= 0x0002; }
                                            break;
                                        case 3:
                                            // Players use the 20-unit base radius, giving limits
                                            // of 10, 7.58 and 20. The last qualifying player in
                                            // sector 3 becomes the target.
                                            if (length1 < RADIUS_P) { MemPly |= 0x0004; targetX = PMembers[j].transform.position.x; targetY = PMembers[j].transform.position.y; }
                                            break;
                                        case 4:
                                            if (length1 < 7.58f) { MemPly |= 0x0008; }
                                            break;
                                        case 5:
                                            if (length1 < 10.0f) { MemPly |= 0x0010; }
                                            break;
                                        case 6:
                                            if (length1 < 7.58f) { MemPly |= 0x0020; }
                                            break;
                                        case 7:
                                            if (length1 < RADIUS_P) { MemPly |= 0x0040; }
                                            break;
                                        case 8:
                                            if (length1 < 7.58f) { MemPly |= 0x0080; }
                                            break;
                                        default:
                                            break;
                                    }

                                    if (NPCMembers[i].transform.position.x > PMembers[j].transform.position.x) { RankingCounter--; }
                                }
                            }

                            int MemNPC = 0;
                            float subX = NPCMembers[i].transform.position.x;
                            float subY = NPCMembers[i].transform.position.y;
                            for (int j = 0; j < NPCMembers.Count; j++)
                            {
                                // Self is excluded by comparing transform names, so another NPC
                                // with the same name is skipped for both the mask and the rank.
                                if (NPCMembers[j] != null && NPCMembers[i].transform.name != NPCMembers[j].transform.name)
                                {
                                    direction1 = GetDirection(NPCMembers[i].transform.position.x, NPCMembers[i].transform.position.y, NPCMembers[j].transform.position.x, NPCMembers[j].transform.position.y);
                                    length1 = GetLength(NPCMembers[i].transform.position.x, NPCMembers[i].transform.position.y, NPCMembers[j].transform.position.x, NPCMembers[j].transform.position.y);
                                    switch (SimpleDirection(direction1))
                                    {
                                        case 0:
                                            break;
                                        case 1:
                                            if (length1 < 7.5f) { MemNPC |= 0x0001; }
                                            break;
                                        case 2:
                                            if (length1 < 5.685f) { MemNPC |= 0x0002; }
                                            break;
                                        case 3:
                                            // Other NPCs use the 15-unit base radius, giving
                                            // limits of 7.5, 5.685 and 15.
                                            if (length1 < RADIUS_N) { MemNPC |= 0x0004; subX = NPCMembers[j].transform.position.x; subY = NPCMembers[j].transform.position.y; }
                                            break;
                                        case 4:
                                            if (length1 < 5.685f) { MemNPC |= 0x0008; }
                                            break;
                                        case 5:
                                            if (length1 < 7.5f) { MemNPC |= 0x0010; }
                                            break;
                                        case 6:
                                            if (length1 < 5.685f) { MemNPC |= 0x0020; }
                                            break;
                                        case 7:
                                            if (length1 < RADIUS_N) { MemNPC |= 0x0040; }
                                            break;
                                        case 8:
                                            if (length1 < 5.685f) { MemNPC |= 0x0080; }
                                            break;
                                        default:
                                            break;
                                    }

                                    if (NPCMembers[i].transform.position.x > NPCMembers[j].transform.position.x) { RankingCounter--; }
                                }
                            }

                            // The eight branches differ only in which coordinate pairs are real.
                            // Each pair is sent when its mask has bit 0x0004 set and is otherwise
                            // replaced by UNDEFINED_FLOAT. All three masks are sent in every
                            // branch.
                            if ((MemPly & 0x0004) != 0)
                            {
                                if ((MemNPC & 0x0004) != 0)
                                {
                                    if ((MemObj & 0x0004) != 0)
                                    {
                                        NPCMembers[i].GetComponent<NPCharacter>().SetSurvey(MemPly, targetX, targetY,
                                                                                            MemNPC, subX, subY,
                                                                                            MemObj, base0X, base0Y);
                                    }
                                    else
                                    {
                                        NPCMembers[i].GetComponent<NPCharacter>().SetSurvey(MemPly, targetX, targetY,
                                                                                            MemNPC, subX, subY,
                                                                                            MemObj, UNDEFINED_FLOAT, UNDEFINED_FLOAT);
                                    }
                                }
                                else
                                {
                                    if ((MemObj & 0x0004) != 0)
                                    {
                                        NPCMembers[i].GetComponent<NPCharacter>().SetSurvey(MemPly, targetX, targetY,
                                                                                            MemNPC, UNDEFINED_FLOAT, UNDEFINED_FLOAT,
                                                                                            MemObj, base0X, base0Y);
                                    }
                                    else
                                    {
                                        NPCMembers[i].GetComponent<NPCharacter>().SetSurvey(MemPly, targetX, targetY,
                                                                                            MemNPC, UNDEFINED_FLOAT, UNDEFINED_FLOAT,
                                                                                            MemObj, UNDEFINED_FLOAT, UNDEFINED_FLOAT);
                                    }
                                }
                            }
                            else
                            {
                                if ((MemNPC & 0x0004) != 0)
                                {
                                    if ((MemObj & 0x0004) != 0)
                                    {
                                        NPCMembers[i].GetComponent<NPCharacter>().SetSurvey(MemPly, UNDEFINED_FLOAT, UNDEFINED_FLOAT,
                                                                                            MemNPC, subX, subY,
                                                                                            MemObj, base0X, base0Y);
                                    }
                                    else
                                    {
                                        NPCMembers[i].GetComponent<NPCharacter>().SetSurvey(MemPly, UNDEFINED_FLOAT, UNDEFINED_FLOAT,
                                                                                            MemNPC, subX, subY,
                                                                                            MemObj, UNDEFINED_FLOAT, UNDEFINED_FLOAT);
                                    }
                                }
                                else
                                {
                                    if ((MemObj & 0x0004) != 0)
                                    {
                                        NPCMembers[i].GetComponent<NPCharacter>().SetSurvey(MemPly, UNDEFINED_FLOAT, UNDEFINED_FLOAT,
                                                                                            MemNPC, UNDEFINED_FLOAT, UNDEFINED_FLOAT,
                                                                                            MemObj, base0X, base0Y);
                                    }
                                    else
                                    {
                                        NPCMembers[i].GetComponent<NPCharacter>().SetSurvey(MemPly, UNDEFINED_FLOAT, UNDEFINED_FLOAT,
                                                                                            MemNPC, UNDEFINED_FLOAT, UNDEFINED_FLOAT,
                                                                                            MemObj, UNDEFINED_FLOAT, UNDEFINED_FLOAT);
                                    }
                                }
                            }



                            // Bearing and distance of the NPC from the CamerasParent position,
                            // sent together with its sector.
                            direction0 = GetDirection(NPCMembers[i].transform.position.x, NPCMembers[i].transform.position.y, CamerasParent.transform.position.x, CamerasParent.transform.position.y);
                            length0 = GetLength(NPCMembers[i].transform.position.x, NPCMembers[i].transform.position.y, CamerasParent.transform.position.x, CamerasParent.transform.position.y);
                            NPCMembers[i].GetComponent<NPCharacter>().SetHostCamera(SimpleDirection(direction0), direction0, length0);
                            // Counts and rank reflect this survey's live members, and
                            // RankingCounter is recomputed for each NPC.
                            NPCMembers[i].GetComponent<NPCharacter>().SetRanking(PlayerCounter, TotalCounter, RankingCounter);

                        }

                    }
                }
                break;
            // Reserve does nothing, and Survey has no exit here, so surveys repeat for the
            // object's lifetime.
            case (int)States.Reserve:
                {
                }
                break;
            default:
                break;
        }

        // The counters advance after the state logic, so a frame's timer checks see time
        // accumulated only up to the previous frame.
        WaitCounter -= Time.deltaTime;
        TickCounter += Time.deltaTime;
        TimeCounter += Time.deltaTime;
    }
}
