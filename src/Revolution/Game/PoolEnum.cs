/*
 * Pooled object keys: unit entries grouped by name prefix, then Map_FX direction guide-line
 * pieces, each given a fixed numeric value.
 */
namespace Revolution.Game
{
	public enum PoolEnum
	{
	  /// <summary>
	  /// Values are explicit and not in declaration order; together they use each number from 0 to
	  /// 46 exactly once, so reordering lines changes nothing and a new entry should take 47 to
	  /// stay unique.
	  /// </summary>
	  Fdm_Rebel = 0,
	  Fdm_Sniper = 1,
	  Fdm_Tapir = 14,
	  Fdm_Cobra = 15,
	  Fdm_Puma = 16,
	  Fdm_Jabuti = 17,
	  Fdm_Tower = 33,
	  Her_AdoSniper = 38,
	  Rep_Engineer = 2,
	  Rep_Medic = 3,
	  Rep_Soldier = 4,
	  Rep_Tapir = 5,
	  Rep_Cobra = 18,
	  Rep_Puma = 19,
	  Rep_Jabuti = 20,
	  Rep_OsoBoss = 21,
	  Rep_OsoCampaign = 45,
	  Rep_Pilot = 11,
	  Rep_Tower = 13,
	  Rep_Politician = 44,
	  Sov_Engineer = 6,
	  Sov_Medic = 7,
	  Sov_Pilot = 8,
	  Sov_Soldier = 9,
	  Sov_SoldierFearFul = 46,
	  Sov_Tapir = 10,
	  Sov_Cobra = 22,
	  Sov_Puma = 23,
	  Sov_Jabuti = 24,
	  Her_CarlaSoldier = 34,
	  Her_PedroMedic = 35,
	  Her_EdnaEngineer = 36,
	  Her_SilvaPilot = 37,
	  Mer_Engineer = 25,
	  Mer_Sniper = 26,
	  Mer_Medic = 27,
	  Mer_Soldier = 28,
	  Mer_Tapir = 29,
	  Mer_Cobra = 30,
	  Mer_Puma = 31,
	  Mer_Jabuti = 32,
	  None_Tapir = 12,
	  Map_FX_DirectionGuideLineGrid = 39,
	  Map_FX_DirectionGuideLineGridCurve = 40,
	  Map_FX_DirectionGuideLineGridEnd = 41,
	  Map_FX_DirectionGuideLineGridCurveEnd = 42,
	  Map_FX_DirectionGuideLineHead = 43
	}
}
