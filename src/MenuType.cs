/// <summary>
/// Menus the canvas can show; Cropplot and Hotbar read None, the zero value, as no menu open.
/// </summary>
public enum MenuType
{
	None,
	Inventory,
	PauseMenu,
	BuildMenu,
	PaintMenu,
	TextWriter,
	DeathMenu,
	Cheat
}
