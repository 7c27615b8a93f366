/*
 * Declares the game's screen identifiers, the achievement identifiers (Count sits after every
 * achievement, so it equals their number) and the callback shape for an unlocked achievement and
 * its step.
 */
namespace Alretra.Pidgypoop
{
	public enum ScreenEnum : int
	{
		Game = 1,
		Menu = 0,
		MenuIntro = 2,
		GameIntro = 3
	}
}

namespace Alretra.Pidgypoop.Entitys
{
	public enum AchievementEnum : int
	{
		Kills,
		Death,
		Score,
		Distance,
		// Spawns
		Punks,
		Womans,
		Buisnes,
		Officer,
		Solder,
		Tank,
		Kite,
		Cars,
		// Monuments
		Eiffelturm,
		Liberty,
		Basilius,
		BigBen,
		Sagrada,
		Pisa,
		Schrein,
		Mahal,
		Neuschwannstein,
		Opera,
		Capitol,
		Sphinx,
		Mothersihp,
		Easterisland,
		Monument,
		// Hidden
		Raincoat,
		// All
		Count
	}

	public delegate void AchievmentUnlocetDelegate(AchievementEnum id, int Step);
}
