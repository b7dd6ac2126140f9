/*
 * Numbers quests in spaced groups, such as Customization = 10 and RustRemoval = 11, CNC = 20,
 * MafiaShakedown = 1000 and Prolog1 = 2000.
 */
namespace Quests;

public enum QuestID
{
	Normal,
	Tutorial1,
	Tutorial2,
	Tutorial3,
	Customization = 10,
	RustRemoval,
	WoodFinishing,
	CNC = 20,
	Lathe,
	MafiaShakedown = 1000,
	MafiaWellPayingRepair,
	Prolog1 = 2000,
	Prolog2,
	Prolog3
}
