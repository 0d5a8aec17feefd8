/// <summary>
/// The start menu box for the player's character.
/// </summary>
public class CharacterBox : MenuBox
{
}
