/// <summary>
/// Distinguishes two scene kinds, location (zero) and menu (one).
/// </summary>
public enum SceneType
{
	Location,
	Menu
}
