using UnityEngine;

namespace Library.DesignPattern
{
    public class cSingleton<T> : cMonoBehaviourEx
        where T : cMonoBehaviourEx
    {
        /// <summary>
        /// Shared per closed type T, so each singleton type keeps its own instance.
        /// </summary>
        static T m_pInstance = null;
        public static T Instance
        {
            get 
            {
                // When no instance exists yet, a GameObject named after T is created and T is
                // added to it.
                if( m_pInstance == null )
                {
                    // 인스턴스가 없으면 새로 만든다.
                    GameObject newObj = new GameObject(typeof(T).Name);
                    m_pInstance = newObj.AddComponent<T>();
                }
 
                return m_pInstance; 
            }
        }

        /// <summary>인스턴스의 중복을 방지하기 위해 호출. false를 반환하면 이 스크립트를 제거해야함.</summary>
        protected bool CheckInstance()
        {
            // When no instance is set yet, the first caller to reach here becomes the instance.
            if (m_pInstance == null)
                m_pInstance = this as T;
            if (this == Instance)
                return true;
            
            // Removes only this component and leaves its GameObject in place.
            Destroy(this);
            return false;
        }        
    }
}
