/*
 * Makes a camera follow an axis transform at an offset, move that axis by dragging a UI content
 * element, zoom by a two-finger pinch or by stepped tweens, and blend its offset toward a new
 * value over time. OnPointerDown starts a cInfo tracker for the pressed button. Each FixedUpdate
 * first advances every tracker, then handles the pinch. When no multi-touch is active, it turns
 * tracker 0's content displacement into axis movement clamped to a rectangle. A wait flag, set by
 * OnWaitView and cleared by OnOperateWait or OnOperate, pins the camera to axis plus offset and
 * skips all of that. The zoom factor m_fZoomOffset is shared by the pinch, SetCameraZoom and
 * ChangeCameraZoom, and it also scales drag speed.
 */
using UnityEngine;
using Library.Common;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[AddComponentMenu("Scripts/Behaviour/Object/Camera/CameraMain")]
public sealed class cCameraMain : cCamera , IPointerDownHandler, IPointerClickHandler {
	private const float	DOUBLE_TAP_TIME_NONE	= -1f;
	private const int	ZOOM_SPLIT  = 3;
	/// <summary>
	/// Duration of one full zoom step. ChangeCameraZoom scales it by the fraction of a step left to
	/// travel.
	/// </summary>
	private const float ZOOM_TIME   = 0.25f;

	//-- Data -----------
	[SerializeField] private bool		m_ReverseOperation	= false;		//	カメラ操作反転フラグ
	
	//-- Referrence -----
	//-- Value ----------
	private float			m_fTargetChangeTime;
	private	bool			m_bChangePos;
	private	bool			m_bUpdateWait;
	private float			m_fZoomTouch;
	private	bool			m_bMultiTouched;
	private bool			m_TouchFlag;
	/// <summary>
	/// One tracker per PointerEventData.InputButton value (Left, Right and Middle), indexed by
	/// (int)e.button. Only index 0 drives dragging and pinch recovery.
	/// </summary>
	[SerializeField] private cInfo[] m_PointerInfo		= new cInfo[System.Enum.GetNames(typeof(PointerEventData.InputButton)).Length];
	/// <summary>
	/// Added to the axis position to place the camera. SetCameraPos blends it toward a new value.
	/// </summary>
	[SerializeField] private Vector3 m_PositionOffset	= new Vector3( 0f, 100f, 75f );
	[SerializeField] private float   m_MoveValue		= 0.1f;
	[SerializeField] private bool	 m_AxisPositionLimit= true;
	/// <summary>
	/// Used as clamp bounds, not as a rectangle: x is minimum X, width is maximum X, y is maximum Z
	/// and height is minimum Z. With the defaults, X stays in [2.5, 218] and Z in [-106, -6].
	/// </summary>
	[SerializeField] private Rect	 m_AxisPositionLimitValue = new Rect( 2.5f, -6f, 218f, -106f );

	private Camera		m_pCamera;
	private Vector3		m_MoveBase		= Vector3.zero;

	private Vector3		m_vTargetOffset	= Vector3.zero;
	private Vector3		m_vTempPosition	= Vector3.zero;
	/// <summary>
	/// Elapsed blend time. SetCameraPos resets it to 0, and FixedUpdate advances it while
	/// m_bChangePos is set.
	/// </summary>
	private float		m_fTargetChangeDurationTime= -2f;
	/// <summary>
	/// Zoom factor: field of view is 60 times it and orthographic size is 6 times it, so 1 gives a
	/// 60 degree field of view.
	/// </summary>
	private float		m_fZoomOffset		= 1f;
	
	#region プロパティ

	public bool			IsEnableTouch{ get; set; }
	public Vector3		PosOffset{ get{ return m_PositionOffset; } }
	public Camera		pCamera{ get{ if ( m_pCamera == null ){ m_pCamera = GetComponent<Camera>(); } return m_pCamera; } }
	/// <summary>
	/// Start sets these to 0.16 and 1.0, which is a field of view between 9.6 and 60.
	/// </summary>
	public float zoomLimitMin
	{
		get;
		set;
	}

	public float zoomLimitMax
	{
		get;
		set;
	}

	#endregion

	//===========================================================
	protected override void Awake() {
		base.Awake();
	}
	//===========================================================
	// 解放処理
	//===========================================================
	protected override void OnDestroy() {
		base.OnDestroy();
	}
	//===========================================================
	// 起動直後に呼ばれる遅延初期化
	//===========================================================
	protected override void Start() {
		base.Start();

		// 保険
		if( m_PointerInfo != null ) {
			for( int LoopNow = 0; LoopNow < m_PointerInfo.Length; LoopNow++ ) {
				if( m_PointerInfo[ LoopNow ] == null ) {
					m_PointerInfo[ LoopNow ] = new cInfo();
				}
			}
		}

		if( Axis != null ) {
			// Places the camera at axis plus offset before any input arrives.
			transform.SetPosition( Axis.position + m_PositionOffset );
		}

		IsEnableTouch = true;

		zoomLimitMin = 0.16f;
		zoomLimitMax = 1.0f;

        TransitionFSM( "TRANSITION" );
    }
	//===========================================================
	// 毎フレームの更新処理
	//===========================================================
	protected override void Update() {
		base.Update();
	}
	//===========================================================
	// Update後に呼ばれる更新処理
	//===========================================================
	protected override void LateUpdate() {
		base.LateUpdate();
	}
	//===========================================================
	// 毎フレームの更新処理（物理演算用）
	//===========================================================
	protected override void FixedUpdate() {
		// While waiting or with touch disabled, the camera only tracks axis plus offset, and no
		// input, pinch or offset blend is processed.
		if( m_bUpdateWait == true || IsEnableTouch == false ) {
			transform.SetPosition( m_PositionOffset + Axis.position );
			base.FixedUpdate();

			return;
		}

		base.FixedUpdate();

		if( m_TouchFlag == true && m_bUpdateWait == false ) {
			m_TouchFlag = false;
		}

		// 入力更新
		if( m_PointerInfo != null ) {
			// Each tracker rescales its content and refreshes IsMove and IsFirstMove before the
			// drag code reads them.
			for( int Loop = 0; Loop < m_PointerInfo.Length; Loop++ ) {
				m_PointerInfo[ Loop ].Update();
			}
		}

		// マルチタッチによる拡縮更新
		Vector2[] vTempTouchePosition= {new Vector2(), new Vector2()};
		if( Input.touches.Length >= 2 ) {
			Log.Info("MultiTouche");
			// When the second finger lands, the finger distance is stored as the pinch baseline.
			if( Input.touches[1].phase == TouchPhase.Began ) {
				m_fZoomTouch = (Input.touches[0].position - Input.touches[1].position).magnitude;
				Log.Info("MultiTouche Begean(magnitude=" + m_fZoomTouch);
			} else if( Input.touches[0].phase == TouchPhase.Moved || Input.touches[1].phase == TouchPhase.Moved ) {
				float fNew = (Input.touches[0].position - Input.touches[1].position).magnitude;
				// Spreading the fingers lowers the factor, which zooms in. Example: factor 1.0
				// with the distance growing by 200 pixels gives 0.8, a field of view of 48, then
				// clamped to the limits.
				m_fZoomOffset -= ((fNew - m_fZoomTouch) / 1000f);
				if( m_fZoomOffset < zoomLimitMin ) {
					m_fZoomOffset = zoomLimitMin;
				}
				if( m_fZoomOffset > zoomLimitMax ) {
					m_fZoomOffset = zoomLimitMax;
				}
				
				SetCameraZoom(m_fZoomOffset);

				// The baseline moves every frame so each frame applies only the new change in
				// distance.
				m_fZoomTouch = fNew;
				Log.Info("MultiTouche Move(magnitude=" + m_fZoomTouch + " Zoom=" + m_fZoomOffset + " FOV=" + 60f * m_fZoomOffset );
			}
			// Once two touches are seen, single-finger dragging stays off until every finger
			// lifts.
			m_bMultiTouched = true;
		}
		if( m_bMultiTouched == true ) {
			if( Input.touches.Length <= 0 ) {
				m_bMultiTouched = false;
                if ( m_PointerInfo != null && m_PointerInfo[ 0 ] != null ) {
                    // Restarts tracker 0 with its last event, which resets the content to zero so
                    // the next drag starts fresh.
                    m_PointerInfo[ 0 ].BeginTouch( m_PointerInfo[ 0 ].m_pPed );
                }
            }
		} else {
			// マルチタッチ中はタッチによる操作をしない
			if( m_TouchFlag == false ) {
				if( m_PointerInfo != null && m_PointerInfo[ 0 ] != null ) {
					// ドラッグ処理
					if( m_PointerInfo[ 0 ].IsMove == true ) {
						if( cSystem.CameraMgr.IsCameraMoveEnable == true ) {
							// On the first moving update, the manager's target is cleared and the
							// axis is saved as the drag base. Later frames offset from this base
							// instead of adding up per frame.
							if( m_PointerInfo[ 0 ].IsFirstMove == true ) {
								cSystem.CameraMgr.SetTarget( null, 0f, Vector3.zero, 0f );
								m_MoveBase = Axis.position;
							}

							Vector3 NewPosition = m_MoveBase;
							// The content's local position is its displacement since BeginTouch
							// reset it to zero.
							Vector3 LocalPos = m_PointerInfo[ 0 ].Transform.localPosition;
							Vector3	MixVector	= Vector3.zero;
							// Example: local x 100 with m_MoveValue 0.1 gives 16.6 units at zoom
							// 1.0 but 8.2 at zoom 0.16, so zoomed-in drags move less.
							MixVector.x	= LocalPos.x * m_MoveValue * ( 0.66f + m_fZoomOffset );				//	位置に伴う値。(ズームは係数調整用）
							MixVector.z = LocalPos.y * m_MoveValue * ( 0.66f + m_fZoomOffset );

							//	移動方向反転フラグを操作に合わせて余計した操作
							if( m_ReverseOperation == true ){
								MixVector.x	= MixVector.x * -1.0f;
								MixVector.z	= MixVector.z * -1.0f;
							}

							//	テスト
							Vector3 v	= Vector3.Scale( pCamera.transform.forward, new Vector3( 1f, 0f, 1f ) ).normalized;
							MixVector	= pCamera.transform.right * MixVector.x + v * MixVector.z;

							NewPosition	+= MixVector;
							if( m_AxisPositionLimit == true ) {
								if( NewPosition.x < m_AxisPositionLimitValue.x ) {
									NewPosition.x = m_AxisPositionLimitValue.x;
								}
								if( NewPosition.x > m_AxisPositionLimitValue.width ) {
									NewPosition.x = m_AxisPositionLimitValue.width;
								}
								if( NewPosition.z > m_AxisPositionLimitValue.y ) {
									NewPosition.z = m_AxisPositionLimitValue.y;
								}
								if( NewPosition.z < m_AxisPositionLimitValue.height ) {
									NewPosition.z = m_AxisPositionLimitValue.height;
								}
							}
							// The manager, this camera and Axis all receive the same clamped
							// point.
							cSystem.CameraMgr.SetAxisPosition( NewPosition );
							transform.SetPosition( m_PositionOffset + NewPosition );
							Axis.position = NewPosition;
						} else {
							transform.SetPosition( m_PositionOffset + Axis.position );
						}
					} else if( Axis != null ) {
						transform.SetPosition( m_PositionOffset + Axis.position );
					}
				}

				if( m_bChangePos == true ) {
					float deltaTime = Time.deltaTime;
					// The blend finishes, snapping to the target, once elapsed time plus the step
					// reaches the duration. A duration of 0 finishes on the first update. Inside
					// FixedUpdate, Time.deltaTime is the fixed step.
					if( m_fTargetChangeDurationTime + deltaTime >= m_fTargetChangeTime ) {
						m_PositionOffset = m_vTargetOffset;
						m_bChangePos = false;
					} else {
						m_fTargetChangeDurationTime += deltaTime;
						if( m_fTargetChangeDurationTime > m_fTargetChangeTime ) {
							m_fTargetChangeDurationTime = m_fTargetChangeTime;
						}
						// Example: duration 1 with elapsed 0.25 gives t 0.25, fed to
						// cUtility.LerpVector3 from the offset captured by SetCameraPos.
						float t = m_fTargetChangeDurationTime / m_fTargetChangeTime;

						Vector3 start = m_vTempPosition;
						Vector3 dest = start;
						dest = m_vTargetOffset;

						Vector3 lerpPosition = cUtility.LerpVector3( start, dest, t );
						if ( float.IsNaN( lerpPosition.x ) == false && float.IsNaN( lerpPosition.y ) == false && float.IsNaN( lerpPosition.z ) == false ) {
							m_PositionOffset = lerpPosition;
						}
					}
				}
			}
		}
	}
	#region カメラ操作

	//===========================================================
	// [外部操作]	カメラの位置調整
	//===========================================================
	public void SetCameraPos( Vector3 offset, float time ) {
		// The current offset becomes the blend start so the motion begins where the camera is.
		m_vTempPosition = m_PositionOffset;
		m_vTargetOffset = offset;
		m_fTargetChangeTime = time;
		m_fTargetChangeDurationTime = 0;
		m_bChangePos = true;
	}
	//===========================================================
	// [外部操作]	停止させたい要素を停止する
	//===========================================================
	public void StopView() {
		if( m_PointerInfo != null && m_PointerInfo[ 0 ] != null ) {
			m_PointerInfo[ 0 ].StopViewMovement();
		}
	}
	//===========================================================
	// [外部操作]	カメラズーム
	//===========================================================
	public void SetCameraZoom( float zoom ) {
		m_fZoomOffset = zoom;

		if( pCamera != null ) {
			if( pCamera.orthographic == true ) {
				// Orthographic size uses a tenth of the field-of-view scale: factor 1 gives size
				// 6.
				pCamera.orthographicSize = 60f * m_fZoomOffset * 0.1f;
			} else {
				pCamera.fieldOfView = 60f * m_fZoomOffset;
			}
		}
	}
	//===========================================================
	// [外部操作]	カメラズーム
	//===========================================================
	public void ChangeCameraZoom() {
		if ( pCamera == null ) {
			return;
		}

		System.Func<float, float> GetCalculateZoomValue = (float value) => {
			// Inverts SetCameraZoom's mapping: a field of view of 60 or an orthographic size of 6
			// both give 1.
			return pCamera != null ? pCamera.orthographic == true ? value / 60f * 10f : value / 60f : 0f;
		};
		
		// 数値確認用
		float limitMin = zoomLimitMin;
		float limitMax = zoomLimitMax;
		
		// 現在地
		float Now = 0;
		if( pCamera.orthographic == true ) {
			Now = GetCalculateZoomValue(pCamera.orthographicSize);
		} else {
			Now = GetCalculateZoomValue(pCamera.fieldOfView);
		}

		// 概算
		int split = 3;
		if( split < 2 ) {
			split = 2;
		}
		float zoom_value = ( limitMax - limitMin ) / ( split - 1 );

		// 目標辞書作成
		float[] zoom = new float[split];
		zoom[0] = limitMin;
		for( int Loop = 1; Loop < split; Loop++ ) {
			zoom[Loop] = zoom[Loop-1] + zoom_value;
		}

		int Near = 0;
		// At or below the minimum, the target becomes the largest factor, cycling back to fully
		// zoomed out.
		if( Now <= limitMin ) { // 現在地:制限以下
			Near = split - 1;
		} else {
			// 現在地:制限以内
			int Loop;
			// Finds the first level at or above Now and targets the level below it, one step
			// further in. For example 0.8 gives 0.58, 0.58 gives 0.16, and anything above 1.0
			// falls through to level 1.
			for( Loop = 1; Loop < split; Loop++ ){
				if( Now > zoom[ Loop ] ) {
					continue;
				}
				Near = Loop - 1;
				break;
			}
			if( Loop == split ) { // 最遠
				Near = split - 1 - 1;
			}
		}

		// Duration follows the distance left: from the minimum it is two steps, 0.5. From 0.8 to
		// 0.58 it is 0.22/0.42 of 0.25, about 0.13.
		float time = ZOOM_TIME;
		if( Now <= limitMin ) { // 現在地:制限以下
			time *= ( split - 1 );
		} else {
			float t = Now - zoom[ Near ];
			time *= t / zoom_value;
		}

		if( pCamera.orthographic == true ) {
			cTweenOrthoSize.Begin( pCamera.gameObject, time, 60f * zoom[ Near ] * 0.1f );
		} else {
			cTweenFOV.Begin( pCamera.gameObject, time, 60f * zoom[ Near ] );
		}

		// The factor jumps straight to the target while the tween is still animating the camera.
		m_fZoomOffset = zoom[ Near ];
	}
	#endregion

	#region タッチ

	//===========================================================
	// マウスクリックまたはタッチ
	//===========================================================
	public void OnPointerClick( PointerEventData e ) {
	}
	//===========================================================
	// マウスクリックまたはタッチ
	//===========================================================
	public void OnPointerDown( PointerEventData e ) {
		m_TouchFlag = true;
		if( e != null && m_PointerInfo[ (int)e.button ] != null ) {
			// The event is passed to the tracker for its button. A later FixedUpdate clears the
			// touch flag.
			m_PointerInfo[ (int)e.button ].BeginTouch( e );
		}
	}

	#endregion

	#region 操作制限

	//===========================================================
	// [外部操作]	画面を操作不能にする
	//===========================================================
	private void OnWaitView() {
		// Makes FixedUpdate pin the camera to the axis, and stops scroll inertia on the content.
		m_bUpdateWait = true;

		if( m_PointerInfo != null && m_PointerInfo[ 0 ] != null ) {
			m_PointerInfo[ 0 ].StopViewMovement();
		}
	}
	//===========================================================
	// [外部操作]	画面を操作可能にする
	//===========================================================
	private void OnOperateWait() {
		// Restores operation and resets the content scale, then clears every move-finish event on
		// the manager.
		UnityEngine.Events.UnityAction act = () => {
			m_bUpdateWait = false;
			if( m_PointerInfo != null && m_PointerInfo[ 0 ] != null && m_PointerInfo[ 0 ].Transform != null ) {
				m_PointerInfo[ 0 ].Transform.SetLocalScale( 1f );
			}
			cSystem.CameraMgr.ClearMoveFinishEvent();
		};

		// Runs at once if the axis has finished moving; otherwise it is queued until the move
		// finishes.
		if ( cSystem.CameraMgr.IsAxisMoveFinished ) {
			act();
		} else {
			cSystem.CameraMgr.AddMoveFinishEvent( () => {
				act();
			} );
		}
	}
	//===========================================================
	// [外部操作]	画面を操作可能にする
	//===========================================================
	private void OnOperate() {
		m_bUpdateWait = false;
		// Unlike OnOperateWait, this also turns camera movement back on in the manager.
		cSystem.CameraMgr.IsCameraMoveEnable = true;
	}

	#endregion

	//===========================================================
	// ポインタクラス
	//===========================================================
	[System.Serializable]
	private sealed class cInfo {
		// == データ =====================
		private readonly float SCALE_OFFSET	= 0.005f;

		/// <summary>
		/// The dragged content. Its distance from the local origin drives both its scale and the
		/// movement detection.
		/// </summary>
		[SerializeField] private RectTransform	m_Content;
		// == ポインター =================
		private ScrollRect	m_pScrollView;
		/// <summary>
		/// The last event from BeginTouch. Update does nothing until it is set.
		/// </summary>
		public	PointerEventData m_pPed;
		private Vector3		m_vStartPointerPosition = Vector3.zero;
		/// <summary>
		/// Distances from the previous two updates, compared with the current distance to detect
		/// motion.
		/// </summary>
		private float[]		m_fBeforeScale = new float[2];
		private float		m_fMoveMagnitude;
		private bool		m_bTempFirstMove;
		private ScrollRect	m_pScrollRect;

		private cCameraMain	m_pCameraMain;

		// == プロパティ =================
		public RectTransform	Transform{ get{ return m_Content; } }
		public bool				IsMove{ get; private set; }
		public bool				IsFirstMove{ get; private set; }

		private ScrollRect		pScrollRect{ get{ if ( m_pScrollRect == null ) { m_pScrollRect = m_Content.GetComponentInParent<ScrollRect>(); } return m_pScrollRect; } }
		
		#region プロパティ

		/// <summary>
		/// Looked up from the manager's main camera object on first use, then cached.
		/// </summary>
		private cCameraMain		pCameraMain { get { if( m_pCameraMain == null ) { GameObject pObjet = cSystem.CameraMgr.MainCamera; if( pObjet != null ) { m_pCameraMain = pObjet.GetComponent<cCameraMain>(); } } return m_pCameraMain; } }

		#endregion

		//===========================================================
		// [inner] 停止させたい要素を停止する
		//===========================================================
		public void StopViewMovement() {
			if(!m_pScrollView){ m_pScrollView = pScrollRect; }
			if(m_pScrollView){ m_pScrollView.StopMovement(); }
			// Both history slots are seeded with the current distance, so the next Update reports
			// no movement unless the content moves.
			float value = Vector3.Distance( Vector3.zero, m_Content.localPosition );
			m_fBeforeScale[0] = value;
			m_fBeforeScale[1] =value;
		}
		//===========================================================
		// [inner] タッチ開始
		//===========================================================
		public void BeginTouch( PointerEventData e ) {
			if( e == null ) {
				return;
			}
			// When movement is disabled, it returns before the manager target is cleared or the
			// content is reset.
			if ( cSystem.CameraMgr.IsCameraMoveEnable == false ) {
				return;
			}
			
			cSystem.CameraMgr.SetTarget( null, 0f, Vector3.zero, 0f );
			
			if( m_Content == null ) {
				return;
			}

			StopViewMovement();
			cSystem.CameraMgr.NotifyTransitionFSM( "MOVE" );
			
			m_pPed = e;

			Vector2	v = Vector2.zero;
			// Converts the pointer position into the local space of the camera's child named
			// Canvas. It stays zero if that child is missing.
			Transform Trans	= pCameraMain.transform.FindChild( "Canvas" );
			if( Trans != null ) {
				RectTransformUtility.ScreenPointToLocalPointInRectangle( Trans.transform as RectTransform, m_pPed.position, pCameraMain.pCamera, out v );
			}
			m_vStartPointerPosition = v;
			// With the content at zero, seeding 1 makes the next two updates report IsMove true
			// even without motion, which triggers the first-move path.
			m_fBeforeScale[0] = m_fBeforeScale[1] = 1f;

			m_Content.SetLocalPosition( Vector3.zero );
			m_Content.SetLocalScale( m_fBeforeScale[0] );
			// IsFirstMove stays true through the next Update, which publishes it once and then
			// clears the pending flag.
			IsFirstMove  = m_bTempFirstMove = true;
		}
		//===========================================================
		// [inner] 毎フレームの更新処理（物理演算用）
		//===========================================================
		public void Update() {
			if( m_pPed == null ) {
				return;
			}

			// 拡縮操作
			float value = Vector3.Distance( Vector3.zero, m_Content.localPosition );
			// Scale grows with distance: content 100 units from the origin is scaled to 1.5.
			m_Content.SetLocalScale( value * SCALE_OFFSET + 1f );

			// Movement counts as stopped only when the current distance equals both earlier ones.
			if( m_fBeforeScale[0] == m_fBeforeScale[1] && m_fBeforeScale[0] == value ) {
				IsMove = false;
			} else {
				IsMove = true;
			}
			m_fBeforeScale[1] = m_fBeforeScale[0];
			m_fBeforeScale[0] = value;

			IsFirstMove			= m_bTempFirstMove;
			m_bTempFirstMove	= false;
		}
	}
}
