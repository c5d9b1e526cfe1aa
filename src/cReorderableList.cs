/** @brief Reorderalbe List 도우미 클래스
  */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class cReorderableList<Type> {
    /// <summary>
    /// Value returns and replaces this serialized list itself, not a copy.
    /// </summary>
    [SerializeField] List<Type> m_List; ///< 리스트 배열

    /**
      * @brief  리스트 배열 설정/획득 함수
      */
    public List<Type> Value { get { return m_List; } set { m_List = value; } }
}
