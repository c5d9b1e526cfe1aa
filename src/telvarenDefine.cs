using Library.Common;

/// <summary>
/// Constants of the game's files and of the novel's text window.
/// </summary>
public static class telvarenDefine
{
	/// Extension of the saved binary files.
	public const string BIN_EXTENSION = ".bin";
	/// Frame rate the text window's fade is stepped at.
	public const int DEFAULT_FPS = cnxDefine.DEFAULT_FPS;
}
