using UnityEngine;

using Library.DesignPattern;

//=======================================================================
//! @class  cPrefabFactory.
//! @brief  プレハブファクトリークラス
//---------------------------------------------------------------------------
[AddComponentMenu("Scripts/Manager/PrefabFactory")]
public class cPrefabFactory : IFactory< GameObject, GameObject > {

    //-----------------------------------------------------------------------
    //! @brief  プールされているオブジェクトを作成する.
    //!
    //! @param[in]  rtti プレハブ.
    //! @retval     void プールされているオブジェクト.
    //---------------------------------------------------------------------------
    public GameObject Create( GameObject rtti ) {
        // Every instance gets a cAutoDestroyMaterials component; a null prefab gives null and
        // nothing is instantiated.
        if ( rtti == null ) return null;
        GameObject go = Object.Instantiate( rtti );
        go.AddComponent<cAutoDestroyMaterials>();
        return go;
    }

    //-----------------------------------------------------------------------
    //! @brief  プールされているオブジェクトを作成する.
    //!
    //! @param[in]  rtti     プレハブ.
    //! @param[in]  pos      生成位置.
    //! @param[in]  rotate   角度.
    //! @retval     void プールされているオブジェクト.
    //---------------------------------------------------------------------------
    public GameObject Create( GameObject rtti, Vector3 pos, Quaternion rotate ) {
        if ( rtti == null ) return null;
        // Instantiate is called on Object and cast back with as, which gives null if the clone is
        // not a GameObject.
        GameObject go = Object.Instantiate( ( Object )rtti, pos, rotate ) as GameObject;
        go.AddComponent<cAutoDestroyMaterials>();
        return go;
    }

    //-----------------------------------------------------------------------
    //! @brief  プールされているオブジェクトを作成する.
    //!
    //! @param[in]  rtti        プレハブ.
    //! @param[in]  remainTime  削除完了までの残り時間.
    //! @retval     void プールされているオブジェクト.
    //---------------------------------------------------------------------------
    public GameObject Create( GameObject rtti, float remainTime )
    {
        // Destroy with a delay schedules removal, so the caller gets a live object that disappears
        // after remainTime seconds.
        GameObject go = this.Create( rtti );

        if ( go == null ) return null;
        // A copy is passed because Destroy nulls its ref argument, which would otherwise clear the
        // returned reference.
        GameObject target = go;
        this.Destroy( ref target, remainTime );

        return go;
    }

    //-----------------------------------------------------------------------
    //! @brief  プールされているオブジェクトを作成する.
    //!
    //! @param[in]  rtti        プレハブ.
    //! @param[in]  pos         生成位置.
    //! @param[in]  rotate      角度.
    //! @param[in]  remainTime  削除完了までの残り時間.
    //! @retval     void プールされているオブジェクト.
    //---------------------------------------------------------------------------
    public GameObject Create( GameObject rtti, Vector3 pos, Quaternion rotate, float remainTime )
    {
        GameObject go = this.Create( rtti, pos, rotate );

        if ( go == null ) return null;
        GameObject target = go;
        this.Destroy( ref target, remainTime );

        return go;
    }
    
    //-----------------------------------------------------------------------
    //! @brief  プールされているオブジェクトを作成する.
    //!
    //! @param[in]  rtti     プレハブ.
    //! @retval     void プールされているオブジェクト.
    //---------------------------------------------------------------------------
    public T Create< T >( T comp ) where T : Component
    {
        // The clone's component of type T is returned; a null prefab makes Create return null and
        // GetComponent then throws.
        return this.Create( comp.gameObject ).GetComponent< T >();
    }

    //-----------------------------------------------------------------------
    //! @brief  プールされているオブジェクトを作成する.
    //!
    //! @param[in]  rtti     プレハブ.
    //! @retval     void プールされているオブジェクト.
    //---------------------------------------------------------------------------
    public T Create< T >( T comp, Vector3 pos, Quaternion rotate ) where T : Component
    {
        return this.Create( comp.gameObject, pos, rotate ).GetComponent< T >();
    }

    //-----------------------------------------------------------------------
    //! @brief  プールされているオブジェクトを作成する.
    //!
    //! @param[in]  rtti        プレハブ.
    //! @param[in]  remainTime  削除完了までの残り時間.
    //! @retval     void プールされているオブジェクト.
    //---------------------------------------------------------------------------
    public T Create< T >( T comp, float remainTime ) where T : Component
    {
        return this.Create( comp.gameObject, remainTime ).GetComponent< T >();
    }

    //-----------------------------------------------------------------------
    //! @brief  プールされているオブジェクトを作成する.
    //!
    //! @param[in]  rtti        プレハブ.
    //! @param[in]  pos         生成位置.
    //! @param[in]  rotate      角度.
    //! @param[in]  remainTime  削除完了までの残り時間.
    //! @retval     void プールされているオブジェクト.
    //---------------------------------------------------------------------------
    public T Create< T >( T comp, Vector3 pos, Quaternion rotate, float remainTime ) where T : Component
    {
        return this.Create( comp.gameObject, pos, rotate, remainTime ).GetComponent< T >();
    }

    //-----------------------------------------------------------------------
    //! @brief  プールされているオブジェクトを破棄する.
    //!
    //! @param[in]  rtti   プールされているオブジェクト.
    //! @retval     void プールされているオブジェクト.
    //---------------------------------------------------------------------------
    public void Destroy( ref GameObject rtti, float remainTime )
    {
        // Object.Destroy with a delay only schedules removal; the caller's reference is nulled at
        // once even though the object stays alive until then.
        if ( rtti != null ) Object.Destroy( rtti, remainTime );
        rtti = null;
    }

    //-----------------------------------------------------------------------
    //! @brief  プールされているオブジェクトを破棄する.
    //!
    //! @param[in]  rtti   プールされているオブジェクト.
    //! @retval     void プールされているオブジェクト.
    //---------------------------------------------------------------------------
    public void Destroy( ref GameObject rtti )
    {
        if ( rtti != null ) Object.Destroy( rtti );
        rtti = null;
    }

    //-----------------------------------------------------------------------
    //! @brief  プールされているオブジェクトを破棄する.
    //!
    //! @param[in]  rtti           プールされているオブジェクト.
    //! @param[in]  remainTime     削除完了までの残り時間.
    //! @retval     void プールされているオブジェクト.
    //---------------------------------------------------------------------------
    public void Destroy< T >( Component comp, float remainTime ) where T : Component
    {
        if ( comp != null ) Object.Destroy( comp.gameObject, remainTime );
        // comp is passed by value, so setting it to null has no effect on the caller's variable.
        comp = null;
    }

    //-----------------------------------------------------------------------
    //! @brief  プールされているオブジェクトを破棄する.
    //!
    //! @param[in]  rtti   プールされているオブジェクト.
    //! @retval     void プールされているオブジェクト.
    //---------------------------------------------------------------------------
    public void Destroy< T >( Component comp ) where T : Component
    {
        if ( comp != null ) Object.Destroy( comp.gameObject );
        comp = null;
    }

    //-----------------------------------------------------------------------
    //! @brief  プールされているオブジェクトを破棄する.
    //!
    //! @param[in]  rtti                    プールされているオブジェクト.
    //! @param[in]  allow_destroying_assets アセットを削除しても良いかどうか.
    //! @retval     void プールされているオブジェクト.
    //---------------------------------------------------------------------------
    public void DestroyImmediate( ref GameObject rtti, bool allow_destroying_assets = false )
    {
        // DestroyImmediate removes the object within this call; allow_destroying_assets lets it
        // delete asset objects as well.
        if ( rtti != null ) Object.DestroyImmediate( rtti, allow_destroying_assets );
        rtti = null;
    }

    //-----------------------------------------------------------------------
    //! @brief  プールされているオブジェクトを破棄する.
    //!
    //! @param[in]  comp                    プールされているオブジェクト.
    //! @param[in]  allow_destroying_assets アセットを削除しても良いかどうか.
    //! @retval     void プールされているオブジェクト.
    //---------------------------------------------------------------------------
    public void DestroyImmediate< T >( Component comp, bool allow_destroying_assets = false ) where T : Component
    {
        if ( comp != null ) Object.DestroyImmediate( comp.gameObject, allow_destroying_assets );
        comp = null;
    }
}
