/*
 * Serializable records for ranking rows and per-gear tuning tables. The max speed ratio and
 * terrain penalty tables hold one float per eTerrain member for each gear. The speed penalty table
 * holds ten steps, penalty10 through penalty100.
 */
using System;

[Serializable]
public struct RankingModel {
    public string name;
    public int goalTime;
    public bool isOwnPlayer;
    public int machineId;
}

[Serializable]
public struct GearMaxSpeedRatioModel {
    public int gear;
    public float magma;
    public float nendo;
    public float tsuchi;
    public float suna;
    public float none;
}

[Serializable]
public struct GearChisouPenltyModel {
    public int gear;
    public float magma;
    public float nendo;
    public float tsuchi;
    public float suna;
    public float none;
}

[Serializable]
public struct GearSpeedPenaltyModel {
    public int gear;
    public float penalty10;
    public float penalty20;
    public float penalty30;
    public float penalty40;
    public float penalty50;
    public float penalty60;
    public float penalty70;
    public float penalty80;
    public float penalty90;
    public float penalty100;
}
