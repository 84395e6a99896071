/*
 * The powers a player can unlock. NULL (0) is no power: a button's default. The powers follow in
 * the order their buttons slide in, FearLineSwipe first, so a power's value less one is its
 * button's slot. NONE (always unlocked) and None (a wave that unlocks nothing) come after the
 * powers and before MAX_STYLES, so every value below MAX_STYLES has an unlock entry. Names build
 * PlayerPrefs and text keys.
 */
public enum StylesUnlocks
{
	NULL,
	FearLineSwipe,
	HornOfResiliance,
	IceApeEscape,
	Halloo,
	VerminsRevenge,
	PlatformVanish,
	RangedKick,
	NONE,
	None,
	MAX_STYLES
}
