/// <summary>
/// The layout editor's shared names. The editor saves the layout under test as
/// Resources/Layouts/TempLayoutName, which Mahjong loads when it runs inside the editor.
/// </summary>
public static class LevelEditor
{
	public static string TempLayoutName
	{
		get
		{
			return "EditorTempLayout";
		}
	}
}
