/*
 * Limits UI raycast hits on an Image to the shape of a Collider2D on the same object. The screen
 * point is projected onto the image's rect plane and accepted only if the collider contains it.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// アタッチされたObjectのColliderの大きさだけ、UIをクリック出来るようにしてくれます
/// </summary>
[AddComponentMenu("Scripts/Behaviour/Common/cColliderMask")]
[RequireComponent(typeof(UnityEngine.UI.Image),typeof(Collider2D))]
public class cColliderMask : MonoBehaviour,ICanvasRaycastFilter 
{
	
	private Image		m_Image		=	null;	
	private Collider2D	m_Collider	=	null;

	//初期化
	void Awake()
	{
		m_Image		=	base.GetComponent<Image>();
		m_Collider	=	base.GetComponent<Collider2D>();
	}

	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera )
	{
		//スクリーン座標からワールド座標を取得
		Vector3 wp = Vector3.zero;
		if (!RectTransformUtility.ScreenPointToWorldPointInRectangle( m_Image.rectTransform, sp, eventCamera, out wp ) )
		{
			return false;
		}
		// Only x and y go to the collider, so the test is made in world XY whatever the z of the
		// projected point.
		return m_Collider.OverlapPoint( new Vector2( wp.x, wp.y ) );
	}
}
