/*
 * Constants and enums shared by the adventure scene code. StandPosition indexes the character
 * priority and location tables, Event values are what the controller reports to its listeners, and
 * VirtualScreenSize is the coordinate space that script positions are given in.
 */
using UnityEngine;

/// <summary>
/// ADV で使う定数と列挙型
/// </summary>
public static class ADV
{
	public const int	BackgroundPriority	= -2;
	public const int	FaceNo_None			= 0;
	public const string	RepKey_Name			= "*name*";

	


    /// <summary>
    /// Both tables are indexed by (int)StandPosition, so their order must follow the enum. For
    /// example, Left = 2 gives priority 32 and location (-160, 0).
    /// </summary>
    static readonly int[] CharacterPriorities = new int[] {
        0,  // All = 0
        34, // Center = 1
        32, // Left = 2
        30  // Right = 3
    };
    static readonly Vector2[] CharacterLocations = new Vector2[] {
        new Vector2(    0f,   0f),  // All = 0
        new Vector2(    0f,   0f),  // Center = 1
        new Vector2( -160f,   0f),  // Left = 2
        new Vector2(  160f,   0f)   // Right = 3
    };

    public static int CharacterPriority (StandPosition position) {
        return CharacterPriorities[(int)position];
    }
    public static Vector2 CharacterLocation (StandPosition position) {
        return CharacterLocations[(int)position];
    }


	public enum StandPosition
	{
		All = 0,
		Center = 1,
		Left = 2,
		Right = 3,
	}

	public enum CharEffect
	{
		Normal = 0,
		Shadow = 1,
	}

	public enum Effect
	{
		All             = 0,
		SplashHeart     = 1,
		SplashShine     = 2,
		AngrySign       = 3,
		LaughSign       = 4,
		SadSign         = 5,
	}

	public enum Event
	{
		EndOfText		= 0, // テキストが全部表示された
		EndOfSelect		= 1, // 選択肢が選ばれた
		EndOfTouch		= 2, // 終了タッチを行った
		EndOfTime		= 3, // 一定時間経過した
		CompleteResource= 4, // リソースが読み込みが終了した
		FailedResource	= 5, // リソースが読み込みに失敗した
	}



	// ゲーム解像度を仮想解像度とみなす
	public static readonly Vector2 VirtualScreenSize
		= new Vector2(720f, 1280f);

}
