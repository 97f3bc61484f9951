/// <summary>
/// Menu pages, numbered as SelectPage receives them.
/// </summary>
public enum Page
{
	/// <summary>
	/// None is 0, so it is the default of an unassigned Page field; Menu.Start sets currentPage to
	/// Main.
	/// </summary>
	None = 0,
	Main = 1,
	Options = 2,
	Colors = 3,
	Audio = 4,
	Difficulty = 5,
	Credits = 6,
	LoadSave = 7,
	Help = 8,
	/// <summary>
	/// No member takes 9, so numbering jumps from Help at 8 to HelpPieces at 10.
	/// </summary>
	HelpPieces = 10,
	Witch = 11,
	Cyclops = 12,
	Wyvern = 13,
	Assassin = 14,
	Shade = 15,
	Dwarf = 16,
	Skeleton = 17,
	Troll = 18,
	OptionsFromInGame = 19,
	TwoPlayer = 20,
	Networking = 21,
	NetworkOptions = 22,
	DrawResign = 23,
	GameCenter = 24,
	GameCenterOptions = 25,
	Bluetooth = 26
}
