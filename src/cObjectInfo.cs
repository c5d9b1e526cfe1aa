using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 오브젝트 관련
/// - 트랜스폼
/// - 게임 오브젝트
/// - RigidBody
/// - 콜라이더
/// </summary>
public class cObjectInfo
{
	/// <summary>
	/// 트랜스폼
	/// </summary>
	public Transform Transform { get; set; }
	/// <summary>
	/// 게임 오브젝트
	/// </summary>
	public GameObject GameObject { get; private set; }
	/// <summary>
	/// 스크립트
	/// </summary>
	public List<Component> Script { get; private set; }
	/// <summary>
	/// 렌더러
	/// </summary>
	public Renderer Renderer { get; set; }
	/// <summary>
	/// RigidBody
	/// </summary>
	public Rigidbody Rigidbody { get; set; }
	/// <summary>
	/// 컬라이더
	/// </summary>
	public Collider Collider { get; set; }
	/// <summary>
	/// 설정
	/// </summary>
	/// <param name="obj"></param>
	public void Initialize(GameObject obj)
	{
		Transform = obj.transform;
		GameObject = obj;
		Renderer = obj.GetComponent<Renderer>();
		Rigidbody = obj.GetComponent<Rigidbody>();
		Collider = obj.GetComponent<Collider>();
		// Script starts empty here. GetScript fills it lazily from the object's components.
		Script = new List<Component>();
	}
	/// <summary>
	/// 설정
	/// </summary>
	/// <param name="obj"></param>
	public void Initialize(Component obj)
	{
		Transform = obj.transform;
		GameObject = obj.gameObject;
		Renderer = obj.GetComponent<Renderer>();
		Rigidbody = obj.GetComponent<Rigidbody>();
		Collider = obj.GetComponent<Collider>();
		Script = new List<Component>();
		// The component passed in is registered immediately, so GetScript finds it without a
		// lookup.
		Script.Add(obj);
	}
	/// <summary>
	/// Script 추가
	/// </summary>
	/// <typeparam name="Type"></typeparam>
	public void RegisterScript<Type>() where Type : Component
	{
		if (!IsRegisterScript<Type>())
		{
			// AddComponent runs only when no registered script matches, so this won't add a
			// duplicate of a type already in the list. It does not check components on the object
			// that were never registered.
			Script.Add((Component)GameObject.AddComponent<Type>());
		}
	}
	/// <summary>
	/// Script 가져 오기
	/// </summary>
	/// <typeparam name="Type"></typeparam>
	public Type GetScript<Type>() where Type : Component
	{
		//등록 된 스크립트가 있는지 확인
		for (int script = 0; script < Script.Count; script++)
		{
			Component component = Script[script];
			// Unity's null check also catches destroyed components. They are pruned here, and the
			// index steps back so the next entry isn't skipped.
			if (component == null)
			{
				Script.Remove(component);
				script--;
				continue;
			}

			if (component is Type)
				return component as Type;
		}

		//GameObject가 제거되었다면
		if (GameObject == null)
			return null;

		//등록 된 스크립트가 없는 경우 가져와서 등록
		Type t = GameObject.GetComponent<Type>();

		//없으면 리턴
		if (t == null)
			return null;

		// The found component is cached so later calls skip GetComponent.
		Script.Add(t);
		return t;
	}
	/// <summary>
	/// Script 검사
	/// </summary>
	/// <typeparam name="Type"></typeparam>
	/// <returns></returns>
	public bool IsRegisterScript<Type>() where Type : Component
	{
		for (int script = 0; script < Script.Count; script++)
		{
			if (Script[script] is Type)
				return true;
		}
		return false;
	}
}
