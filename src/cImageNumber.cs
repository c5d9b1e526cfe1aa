/*
 * Shows an integer as a row of digit sprites, with optional header and footer images, and can
 * count up or down to a new value over time. SetValue either applies the value at once or starts
 * an iTween value tween, whose per-step callback records the shown value and the digit counts
 * before and after the step. Update runs only while m_Updating is set. It grows or shrinks the
 * list of digit GameObjects to match, gives each one the sprite for its digit, and orders the
 * siblings as header, digits from most to least significant, then footer.
 */
using UnityEngine;
using Library.Common;
using System.Collections.Generic;
using UnityEngine.UI;
using System;


[AddComponentMenu("Scripts/Library/System/ImageNumber")]
public class cImageNumber : cMonoBehaviourEx {

	/// <summary>
	/// 頭文字
	/// </summary>
	[SerializeField]
	private Sprite				m_Header		;
	/// <summary>
	/// 末尾
	/// </summary>
	[SerializeField]
	private Sprite				m_Footer		;
	/// <summary>
	/// 数の画像
	/// </summary>
	[SerializeField]
	private Sprite[]			m_Number		= new Sprite[10];
	/// <summary>
	/// Number用のバッファ
	/// </summary>
	private List<GameObject>		m_NumberData		= new List<GameObject>();
	/// <summary>
	/// 最終値の桁数
	/// </summary>
	private int[]				m_Digit				= new int[System.Enum.GetNames(typeof(Library.Common.cnxDefine.eStateON)).Length];
	/// <summary>
	/// アニメーション時間
	/// </summary>
	[SerializeField, Range(0f, 10f)]
	private float				m_Time				;
	/// <summary>
	/// イージングタイプ
	/// </summary>
	[SerializeField]
	private iTween.EaseType		m_EaseType			;
	/// <summary>
	/// 終了時イベント
	/// </summary>
	[SerializeField]
	private System.Action		m_OnFinished		;
	/// <summary>
	/// 初期化時に開始する値
	/// </summary>
	private int					m_From				= 0;
	/// <summary>
	/// 表示する値
	/// </summary>
	private int					m_Now				= 0;
	/// <summary>
	/// 更新フラグ
	/// </summary>
	private bool				m_Updating			= false;
	/// <summary>
	/// 頭文字のTransform
	/// </summary>
	private Transform			m_HeaderObject;
	/// <summary>
	/// 末尾文字のTransform
	/// </summary>
	private Transform			m_FooterObject;


	public Sprite Header {
		set {
			// Null destroys any existing header object and returns without flagging an update.
			if (value == null) {
				if (m_HeaderObject) {
					Destroy(m_HeaderObject.gameObject);
				}
				return;
			}

			// The object is created once under this component with an Image and reused on later
			// sets, resized to the sprite's native size.
			if (m_HeaderObject == null) {
				var _transform = new GameObject("Header", new Type[] { typeof(Image) });
				_transform.SafeSetParent(this);
				m_HeaderObject = _transform.transform;
			}

			var _header = m_HeaderObject.GetComponent<Image>();
			if (_header != null) {
				_header.sprite = value;
				_header.SetNativeSize();
			}

			m_Updating = true;
		}
	}


	/// <summary>
	/// Works like Header: null removes the footer object; otherwise the object is created once and
	/// given the sprite.
	/// </summary>
	public Sprite Footer {
		set {
			if (value == null) {
				if (m_FooterObject != null) {
					Destroy(m_FooterObject.gameObject);
				}
				return;
			}

			if (m_FooterObject == null) {
				var _transform = new GameObject("Footer", new Type[] { typeof(Image) });
				_transform.SafeSetParent(this);
				m_FooterObject = _transform.transform;
			}

			var _footer = m_FooterObject.GetComponent<Image>();
			if (_footer != null) {
				_footer.sprite = value;
				_footer.SetNativeSize();
			}

			m_Updating = true;
		}
	}


	/// <summary>
	/// During a tween this is the latest intermediate value, truncated from the tween's float.
	/// </summary>
	public int Value {
		get { return m_Now; }
	}



	protected override void Awake()
	{
		base.Awake();

		// Destroys any existing children so the digit list starts empty; Destroy takes effect at
		// the end of the frame.
		if (m_pInfo.Transform.childCount != 0) {
			for (int i = m_pInfo.Transform.childCount - 1; i >= 0; i--) {
				Destroy(m_pInfo.Transform.GetChild(i).gameObject);
			}
		}

		// Both digit counts start at one, matching the single digit of the initial value 0.
		foreach (var _val in System.Enum.GetValues(typeof(Library.Common.cnxDefine.eStateON))) {
			m_Digit[(int)(Library.Common.cnxDefine.eStateON)_val] = 1;
		}

		// When either sprite is set, this builds its object and sets m_Updating, so the first
		// Update creates the digit object for 0.
		this.Header = m_Header;
		this.Footer = m_Footer;
	}


	protected override void Update()
	{
		base.Update();

		if (!m_Updating) {
			return;
		}

		// ON is the digit count of the value now shown; OFF is the count the digit objects were
		// last built for.
		var _val_digit = m_Digit[(int)Library.Common.cnxDefine.eStateON.ON];
		var _val_digit_old = m_Digit[(int)Library.Common.cnxDefine.eStateON.OFF];
		bool _isSortHierarchy = false;

		System.Action<int, int> _addNumber_act = (fn_now, fn_old) => 
			{
				_isSortHierarchy = true;

				for (int i = 0; i < fn_now - fn_old; i++) {
					// Each new object is named by its digit position at creation: growing from 1
					// to 3 digits makes "2" then "3". Inserting at index 0 puts the most
					// significant digit first.
					var _object = new GameObject((fn_old + i + 1).ToString());
					_object.SafeSetParent(this);
					if (m_NumberData != null) {
						m_NumberData.Insert(0, _object);
					}
				}
			};

		System.Action<int, int> _removeNumber_act = (fn_now, fn_old) =>
			{
				_isSortHierarchy = true;

				for (int i = 0; i < fn_old - fn_now; i++) {
					if (m_NumberData != null) {
						// The dropped (most significant) digit's object goes too, or it stays shown.
						Destroy(m_NumberData[0]);
						m_NumberData.RemoveAt(0);
					}
				}
			};


		// Example: when the tween steps from 9 to 10, ON is 2 and OFF is 1, so one object is
		// added. The last two branches apply when both counts agree but the list length differs,
		// as after an immediate SetValue or on the first Update.
		if (_val_digit > _val_digit_old) {
			_addNumber_act(_val_digit, _val_digit_old);
		} else if (_val_digit < _val_digit_old) {
			_removeNumber_act(_val_digit, _val_digit_old);
		} else if (_val_digit > m_NumberData.Count) {
			_addNumber_act(_val_digit, m_NumberData.Count);
		} else if (_val_digit < m_NumberData.Count) {
			_removeNumber_act(_val_digit, m_NumberData.Count);
		}
		// The change is applied; a later update (a header, a finished count) leaves the digits as they are.
		m_Digit[(int)Library.Common.cnxDefine.eStateON.OFF] = _val_digit;

		if (m_NumberData != null) {
			var _val = m_Now;

			// Walks from the least significant digit at the end of the list, and each digit object
			// gets its Image on first use; for 10 the last object shows 0 and the one before it
			// shows 1.
			for (int i = m_NumberData.Count - 1; i >= 0; i--) {
				var _val_num = _val % 10;

				var _number = m_NumberData[i].GetComponent<Image>();
				if (!_number) {
					_number = m_NumberData[i].AddComponent<Image>();
				}
				if (_number) {
					_number.sprite = m_Number[_val_num];
					_number.SetNativeSize();
				}

				// Stops once no higher digits remain, so a value of 0 still draws one 0.
				if ((_val /= 10) == 0) {
					break;
				}
			}
		}

		if (_isSortHierarchy) {
			if (m_NumberData != null) {
				// Moving each object to index 0, from last to first, leaves them at the front in
				// list order; the header then goes before them and the footer after.
				for (int i = m_NumberData.Count - 1; i >= 0; i--) {
					m_NumberData[i].transform.SetSiblingIndex(0);
				}
			}
			if (m_HeaderObject != null) {
				m_HeaderObject.SetAsFirstSibling();
			}
			if (m_FooterObject != null) {
				m_FooterObject.SetAsLastSibling();
			}
		}

		m_Updating = false;
	}


	/// <summary>
	/// The SetValue overloads fill any omitted argument from the serialized m_From, m_Time and
	/// m_EaseType.
	/// </summary>
	public void SetValue(int value)
	{
		this.SetValue(value, m_From, m_Time, m_EaseType);
	}


	public void SetValue(int value, int from)
	{
		this.SetValue(value, from, m_Time, m_EaseType);
	}


	public void SetValue(int value, iTween.EaseType ease_type)
	{
		this.SetValue(value, m_From, m_Time, ease_type);
	}


	public void SetValue(int value, int from, iTween.EaseType ease_type)
	{
		this.SetValue(value, from, m_Time, ease_type);
	}


	public void SetValue(int value, float time, iTween.EaseType ease_type)
	{
		this.SetValue(value, m_From, time, ease_type);
	}


	public void SetValue(int value, int from, float time)
	{
		this.SetValue(value, from, time, m_EaseType);
	}


	public void SetValue(int value, float time)
	{
		this.SetValue(value, m_From, time, m_EaseType);
	}


	public void SetValue(int value, int from, float time, iTween.EaseType ease_type)
	{
		// A zero or negative time applies the value at once without any tween, and stops a running one.
		if (time <= 0f) {
			iTween.Stop(m_pInfo.GameObject);
			// m_Now is set first, so Value_OnUpdate counts the same digits for ON and OFF and
			// Update resizes against the list length; for example, going from 5 to 123 adds two
			// objects.
			m_Now = value;
			Value_OnUpdate(value);
		} else {
			// Stops every iTween on this GameObject so a new count does not run alongside an older
			// one.
			iTween.Stop(m_pInfo.GameObject);
			// iTween calls Value_OnUpdate by name with each interpolated float, and
			// Value_OnComplete when the tween ends.
			iTween.ValueTo(m_pInfo.GameObject, iTween.Hash(
				"from", from,
				"to", value,
				"time", time,
				"oncomplete", "Value_OnComplete",
				"onupdate", "Value_OnUpdate",
				"easetype", ease_type
			));
		}

		// The next call without an explicit from starts at this target, not at whatever
		// intermediate value is shown when that call is made.
		m_From = value;
		m_Updating = true;
	}



	private void Value_OnUpdate(float value)
	{
		foreach (var _val in System.Enum.GetValues(typeof(Library.Common.cnxDefine.eStateON))) {
			m_Digit[(int)(Library.Common.cnxDefine.eStateON)_val] = 1;
		}

		// Each count starts at one and gains one per division by ten until zero, so 1234 gives 4;
		// OFF is counted from the previously shown value.
		int _num = m_Now;
		while ((_num /= 10) != 0) {
			m_Digit[(int)Library.Common.cnxDefine.eStateON.OFF]++;
		}
		// The cast drops the fraction of the tween value.
		_num = (int)value;
		while ((_num /= 10) != 0) {
			m_Digit[(int)Library.Common.cnxDefine.eStateON.ON]++;
		}

		m_Now = (int)value;
		m_Updating = true;
	}


	private void Value_OnComplete()
	{
		if (m_OnFinished != null) {
			m_OnFinished();
		}
		m_Updating = true;
	}


	/// <summary>
	/// Keeps exactly ten digit sprites, indexed by digit: a longer array keeps its first ten
	/// entries, and a shorter one is padded with nulls, so three sprites fill digits 0 to 2.
	/// </summary>
	private void OnValidate()
	{
		if (m_Number == null) {
			m_Number = new Sprite[10];
		}
		if (m_Number.Length != 10) {
			var _list = new Sprite[10];
			for (int i = 0; i < m_Number.Length; i++) {
				if (i >= 10) {
					break;
				}

				_list[i] = m_Number[i];
			}

			m_Number = new Sprite[10];
			for (int i = 0; i < m_Number.Length; i++) {
				m_Number[i] = _list[i];
			}
		}
	}
}
