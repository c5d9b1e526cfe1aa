/*
 * Holds the prologue profile form, made up of a name, a birthday and personalities, and hands each
 * value to the caller.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class cPrologueProfilePane : cMonoBehaviourEx
{
	public InputField nameInput;
	public cBirthday birthday;
	public cProloguePersonalityList personalityList;

	public bool CanSubmit()
	{
		var satisfy = true;

		// Both checks always run, even when the first fails, so every bad field is marked at once.
		satisfy = CheckInputField(nameInput) ? satisfy : false;
		satisfy = personalityList.CheckSelect() ? satisfy : false;

		return satisfy;
	}

	public string GetName()
	{
		return nameInput.text;
	}

	public cBirthday.ValueTuple GetBirthday()
	{
		return birthday.GetDate();
	}

	public string GetPersonality()
	{
		return personalityList.GetPersonality();
	}

	private static bool CheckInputField(InputField input)
	{
		// Only an empty name counts as blank; a name made of spaces passes.
		var blank = string.IsNullOrEmpty(input.text);
		CommonStyle.SetAttensionMode(input, blank);
		return !blank;
	}
}
