/*
 * Numbers scenes from 0 in declaration order and tags each with its asset path under Assets/Scenes
 * through LabeledEnum.
 */
using Library.Common;

public enum cSceneNameEnum :int {
	/// <summary>
	/// Values run consecutively from 0 to 12, unlike the bit values in cSceneNameBuildEnum, so
	/// inserting a scene mid-list renumbers every later member.
	/// </summary>
	[LabeledEnum( "Assets/Scenes/Transition.unity" )]Transition = 0,
	[LabeledEnum( "Assets/Scenes/Caution.unity" )]Caution,
	[LabeledEnum( "Assets/Scenes/Title.unity" )]Title,
	[LabeledEnum( "Assets/Scenes/Loading.unity" )]Loading,
	[LabeledEnum( "Assets/Scenes/Prologue.unity" )]Prologue,
	[LabeledEnum( "Assets/Scenes/Home.unity" )]Home,
	[LabeledEnum( "Assets/Scenes/Profile.unity" )]Profile,
	[LabeledEnum( "Assets/Scenes/Talk.unity" )]Talk,
	[LabeledEnum( "Assets/Scenes/Shop.unity" )]Shop,
	[LabeledEnum( "Assets/Scenes/SystemMenu.unity" )]SystemMenu,
	[LabeledEnum( "Assets/Scenes/Adventure.unity" )]Adventure,
	[LabeledEnum( "Assets/Scenes/Debug.unity" )]Debug,
	[LabeledEnum( "Assets/Scenes/Testbed.unity" )]Testbed,
}
