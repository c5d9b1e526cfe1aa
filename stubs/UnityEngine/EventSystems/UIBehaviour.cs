// Stand-in for Unity UI's UIBehaviour (written fresh from Unity's documented behaviour): the base
// of every UI component, with overridable lifecycle messages and IsActive.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }

		// True while the component is enabled on an object active in the hierarchy.
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}
}
