/*
 * Manages the sprites of a novel scene as children of this transform: one background, characters
 * keyed by stand position, and free objects. Each setter creates the new sprite from a prefab,
 * sets it up, and moves it in the child order through ReorderSprite, so sibling order follows
 * priority. Replacing a background, or a character at an occupied position, first sends Bye to the
 * old sprite. Lookups and removals scan the children directly. Queries by name match either the
 * GameObject name or the sprite's sourceName.
 */
using UnityEngine;
using System.Collections.Generic;

[DisallowMultipleComponent]
public class cNovelSpriteController : cMonoBehaviourEx
{
	public GameObject backgroundPrefab;
	public GameObject objectPrefab;

	Transform contentPane { get { return transform; } }

	public cNovelSprite SetCharacter(GameObject prefab, ADV.StandPosition position, int faceNo)
	{
		// 同じポジションのキャラがいたら消す.
		var exists = GetCharacter(position);
		if (exists != null) {
			// Raising the outgoing sprite's priority by one before Bye changes its rank in the
			// priority reorder done for the new sprite.
			exists.priority++;
			exists.Bye();
		}

		var newObj = Utils.InstantiateWithParent(prefab, contentPane);
		// Character prefabs get CanvasGroup and cNovelSprite added here. Background and object
		// prefabs are read with GetComponent, so they must already carry cNovelSprite.
		newObj.AddComponent<CanvasGroup>();
		newObj.AddComponent<cNovelSprite>();
		var sprite = newObj.GetComponent<cNovelSprite>();
		// Setup comes before reordering because the reorder compares priority.
		sprite.SetupCharacter(position);
		sprite.SetFace(faceNo);
		ReorderSprite(sprite);
		return sprite;
	}

	public cNovelSprite SetBackground(Sprite sprite, Color color)
	{
		// 前の背景を消す.
		var exists = FindSprite(n => n.type == cNovelSprite.Type.Background);
		if (exists != null) {
			exists.priority++;
			exists.Bye();
		}

		var newObj = Utils.InstantiateWithParent(backgroundPrefab, contentPane);
		var image = newObj.GetComponent<cNovelSprite>();
		image.SetupBackground(sprite, color);
		ReorderSprite(image);
		return image;
	}

	public cNovelSprite AddObject(Sprite sprite, int priority)
	{
		var newObj = Utils.InstantiateWithParent(objectPrefab, contentPane);
		var image = newObj.GetComponent<cNovelSprite>();
		image.SetupObject(sprite, priority);
		ReorderSprite(image);
		return image;
	}

	public bool IsCharacterExist(ADV.StandPosition position)
	{
		return GetCharacter(position) != null;
	}

	public cNovelSprite GetCharacter(ADV.StandPosition position, bool warningIfNowFound = false)
	{
		// Only the first match in sibling order is returned.
		var found = FindSprite(n => n.type == cNovelSprite.Type.Character && n.standPosition == position);
		if (found != null) {
			return found;
		}
		else {
			if (warningIfNowFound) {
				Log.Warn("character not found: " + position);
			}
			return null;
		}
	}

	public List<cNovelSprite> GetAllCharacter()
	{
		return CollectSprite(n => n.type == cNovelSprite.Type.Character);
	}

	public cNovelSprite GetBackground(bool warningIfNowFound = false)
	{
		var found = FindSprite(n => n.type == cNovelSprite.Type.Background);
		if (found != null) {
			return found;
		}
		else {
			if (warningIfNowFound) {
				Log.Warn("background not found");
			}
			return null;
		}
	}

	public List<cNovelSprite> GetAllObjects()
	{
		return CollectSprite(n => n.type == cNovelSprite.Type.Object);
	}

	public List<cNovelSprite> GetSprites(string name)
	{
		// Either the GameObject name or sourceName may match. An empty result logs a warning but
		// is still returned as an empty list.
		var found = CollectSprite(n => n.name == name || n.sourceName == name);
		if (found.Count == 0) {
			Log.Warn("object not found: " + name);
		}
		return found;
	}

	public void RemoveCharacter(ADV.StandPosition position)
	{
		// All removes every character.
		if (position == ADV.StandPosition.All) {
			// Children are visited from last to first, so the indices still to visit stay valid if
			// Bye removes or reparents a child during the loop.
			ReverseEachSprite(n => {
				if (n.type == cNovelSprite.Type.Character) {
					n.Bye();
				}
			});
		}
		else {
			var existed = GetCharacter(position);
			if (existed != null) {
				existed.Bye();
			}
		}
	}

	public void RemoveBackground()
	{
		var existed = FindSprite(n => n.type == cNovelSprite.Type.Background);
		if (existed != null) {
			existed.Bye();
		}
	}

	public void RemoveAllObject()
	{
		ReverseEachSprite(n => {
			if (n.type == cNovelSprite.Type.Object) {
				n.Bye();
			}
		});
	}

	public void RemoveSprites(string name)
	{
		var found = false;
		ReverseEachSprite(n => {
			if (n.name == name || n.sourceName == name) {
				n.Bye();
				found = true;
			}
		});
		if (!found) {
			Log.Warn("object not found: " + name);
		}
	}

	private void ReorderSprite(cNovelSprite sprite)
	{
		// The comparison given to Utils.Reorder ranks a lower priority before a higher one.
		Utils.Reorder(contentPane, sprite, (a, b) => {
			return a.priority < b.priority;
		});
	}

	private cNovelSprite FindSprite(System.Func<cNovelSprite, bool> block)
	{
		for (int i = 0; i < contentPane.childCount; i++) {
			var row = contentPane.GetChild(i).GetComponent<cNovelSprite>();
			if (block(row)) {
				return row;
			}
		}
		return null;
	}

	private List<cNovelSprite> CollectSprite(System.Func<cNovelSprite, bool> block)
	{
		var ret = new List<cNovelSprite>();
		for (int i = 0; i < contentPane.childCount; i++) {
			var row = contentPane.GetChild(i).GetComponent<cNovelSprite>();
			if (block(row)) {
				ret.Add(row);
			}
		}
		return ret;
	}

	private void ReverseEachSprite(System.Action<cNovelSprite> block)
	{
		for (int i = contentPane.childCount - 1; i >= 0; i--) {
			var row = contentPane.GetChild(i).GetComponent<cNovelSprite>();
			block(row);
		}
	}
}
