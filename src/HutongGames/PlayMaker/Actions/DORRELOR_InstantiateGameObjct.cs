/*
 * Clones a source GameObject when the state is entered, stores the clone in an FSM variable, and
 * optionally parents it and applies a local rotation and scale. It then applies either anchor,
 * anchored-position and size values or a plain local position, chosen by whether the source's
 * transform is a RectTransform. Finally it sets the clone's active state and finishes in the same
 * frame. The clone is kept in m_CopyObject so that OnExit can destroy it when removeOnExit is set.
 * Reset makes every optional vector field a variable with no name, so it reads as None and is
 * skipped until it is filled in.
 */
using UnityEngine;

// この名前空間は現状のままで変更しないでください。
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("DORRELOR Unique")]
    public sealed class DORRELOR_InstantiateGameObjct : FsmStateAction
    {
        [RequiredField]
        [Tooltip("コピー元")]
        public FsmGameObject gameObject;
        [Tooltip("コピーデータ")]
        public FsmGameObject storeObject;
        [Tooltip("コピー先")]
        public GameObject parent;
        [Tooltip("生成時の有効設定")]
        public bool activate;
        [Tooltip("子階層有効設定")]
        public bool recursive;
        [Tooltip("ステート終了時の破棄設定")]
        public bool removeOnExit;
        [Tooltip("生成後のローカル回転")]
        public FsmVector3 rotate;
        [Tooltip("生成後のローカル縮尺")]
        public FsmVector3 scale;
        [ActionSection("Transform")]
        [Tooltip("生成後のローカル座標")]
        public FsmVector3 position;
        [ActionSection("RectTransform")]
        [Tooltip("最小アンカー")]
        public FsmVector2 anchorMin;
        [Tooltip("最大アンカー")]
        public FsmVector2 anchorMax;
        [Tooltip("生成後のアンカー座標")]
        public FsmVector2 anchoredPosition;
        [Tooltip("生成後のデルタサイズ")]
        public FsmVector2 sizeDelta;

        /// <summary>
        /// Holds the clone made by the last OnEnter that had a source. OnExit reads it, and
        /// destroys it only when removeOnExit is set.
        /// </summary>
        private GameObject m_CopyObject;

        public override void Reset()
        {
            this.gameObject = null;
            this.storeObject = new FsmGameObject() { UseVariable = true };
            this.parent = null;
            this.activate = true;
            this.recursive = false;
            this.removeOnExit = false;
            this.rotate = new FsmVector3() { UseVariable = true };
            this.scale = new FsmVector3() { UseVariable = true };
            this.position = new FsmVector3() { UseVariable = true };
            this.anchorMin = new FsmVector2() { UseVariable = true };
            this.anchorMax = new FsmVector2() { UseVariable = true };
            this.anchoredPosition = new FsmVector2() { UseVariable = true };
            this.sizeDelta = new FsmVector2() { UseVariable = true };
            return;
        }

        public override void OnEnter()
        {
            var source_obj = gameObject.Value;
            // With no source there is nothing to clone: nothing is stored, and the action returns
            // without calling Finish.
            if (source_obj == null)
            {
                return;
            }
            // Instantiate copies the source together with its children and components. The copy
            // starts with no parent until SafeSetParent runs below.
            m_CopyObject = UnityEngine.Object.Instantiate(source_obj);
            //思いっきりゲームの進行具合で使用しているマテリアルが変わるかと思われるので…。
            //ゲーム終了時にいくつかのマテリアルインスタンスをクリアする処理を足す。
            m_CopyObject.AddComponent<cAutoDestroyMaterials>();

            // The clone is written to the variable before any transform changes, so the variable
            // holds it even if a later step fails.
            storeObject.Value = m_CopyObject;
            if (parent != null)
            {
                m_CopyObject.SafeSetParent(parent);
            }
            if (this.rotate != null && !this.rotate.IsNone)
            {
                m_CopyObject.SetLocalAngle(this.rotate.Value);
            }
            if (this.scale != null && !this.scale.IsNone)
            {
                m_CopyObject.SetLocalScale(this.scale.Value);
            }
            // The check is made on the source's transform. A clone of an object with a
            // RectTransform also has one, so the cast below is not null. For UI objects position
            // is ignored; for other objects the four anchor fields are ignored.
            if (source_obj.transform is RectTransform)
            {
                //紐づいている物がRectTransformの場合
                var rt = m_CopyObject.transform as RectTransform;
                if (this.anchorMin != null && !this.anchorMin.IsNone)
                {
                    rt.anchorMin = this.anchorMin.Value;
                }
                if (this.anchorMax != null && !this.anchorMax.IsNone)
                {
                    rt.anchorMax = this.anchorMax.Value;
                }
                if (this.anchoredPosition != null && !this.anchoredPosition.IsNone)
                {
                    rt.SetAnchoredPosition(this.anchoredPosition.Value);
                }
                if (this.sizeDelta != null && !this.sizeDelta.IsNone)
                {
                    rt.SetSizeDelta(this.sizeDelta.Value);
                }
            }
            else
            {
                //通常
                if (this.position != null && !this.position.IsNone)
                {
                    m_CopyObject.SetLocalPosition(this.position.Value);
                }
            }
            // With recursive set, the clone and every descendant get the same active flag.
            // Otherwise only the root's flag changes, and children keep the flags they were cloned
            // with.
            if (recursive)
            {
                SetActiveRecursively(m_CopyObject, activate);
            }
            else
            {
                m_CopyObject.SafeSetActivate(activate);
            }

            Finish();
        }

        public override void OnExit()
        {
            if (removeOnExit)
            {
                // The Unity object check also skips a clone that has already been destroyed
                // elsewhere.
                if (m_CopyObject)
                {
                    Object.Destroy(m_CopyObject);
                }
            }
        }

        /// <summary>
        /// Visits the tree depth-first, each parent before its children. Enumerating a Transform
        /// yields only its direct children, so the recursion is what reaches deeper levels.
        /// </summary>
        void SetActiveRecursively(GameObject go, bool state)
        {
            go.SafeSetActivate(state);
            foreach (Transform t in go.transform)
            {
                SetActiveRecursively(t.gameObject, state);
            }
        }
    }
}
