/*
 * Starts a sound, writes its ID into storeResult, and finishes in the same frame. In Resources
 * mode the sound comes from a prefab with an AudioSource, created through the prefab factory. In
 * AssetBundle mode a helper object is spawned and loads the sound by bundle and asset name. In the
 * Resources path the ID is known at once. In the AssetBundle path storeResult holds -1 until the
 * helper's play callback replaces it. ErrorCheck checks the settings: a source for the chosen
 * type, volume from 0 to 1, pitch from -3 to 3, and a delay of at least 0.
 */
using System.Text;

using UnityEngine;
using UnityEngine.Events;

// この名前空間は現状のままで変更しないでください。
namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// おと再生クラス。
    /// </summary>
    [ActionCategory("DORRELOR Unique")]
    public sealed class DORRELOR_PlaySound : FsmStateAction
    {
        /// <summary>
        /// ゲーム中で参照出来るサウンドのタイプ定義。
        /// </summary>
        public enum eSoundType : int
        {
            /// <summary>
            /// AssetBundleから読込し使用するサウンドソースのタイプ。
            /// </summary>
            AssetBundle,

            /// <summary>
            /// Resourcesから読込して使用するサウンドソースのタイプ。
            /// </summary>
            Resources,
        }

        /// <summary>
        /// 演出再生のタイプ。
        /// </summary>
        public DORRELOR_PlaySound.eSoundType playType;

        /// <summary>
        /// 読込時に直接読む場合。
        /// </summary>
        [ActionSection("直接読込する場合")]
        [CheckForComponent(typeof(AudioSource))]
        public FsmGameObject gameObject;

        /// <summary>
        /// 読込時にAssetBundleを指定する場合。
        /// </summary>
        [ActionSection("AssetBundle読込する場合")]
        public FsmString assetBundleName;
        public FsmString assetName;
        
        [ActionSection("機能")]
        public FsmFloat volume;
        public FsmFloat pitch;
        public FsmFloat delay;
        public FsmBool loop;
        public FsmBool finishedDestroySelf;

        /// <summary>
        /// 生成したIDを格納する場合。
        /// </summary>
        [UIHint(UIHint.Variable)]
        public FsmInt storeResult;

        /// <summary>
        /// 当該Actionの新しいインスタンス生成。
        /// </summary>
        public override void Reset()
        {
            // By default sounds come from a prefab (Resources). finishedDestroySelf is only read
            // in the AssetBundle branch.
            this.playType = DORRELOR_PlaySound.eSoundType.Resources;
            this.assetBundleName = string.Empty;
            this.assetName = string.Empty;
            this.gameObject = null;
            this.volume = 1.0f;
            this.pitch = 1.0f;
            this.delay = 0.0f;
            this.loop = false;
            this.finishedDestroySelf = false;
            this.storeResult = null;
        }

        /// <summary>
        /// 当該フレームに入った時。
        /// </summary>
        public override void OnEnter()
        {
            switch (this.playType)
            {
                // 通常再生
                case DORRELOR_PlaySound.eSoundType.Resources:
                    // The factory makes an instance of the prefab, and its AudioSource goes to the
                    // audio manager together with the delay. The returned ID is then used as the
                    // key for the pitch, loop and volume calls below, so it must be stored first.
                    this.storeResult.Value = cSystem.AudioMgr.Play(cSystem.PrefabFty.Create(this.gameObject.Value).GetComponent<AudioSource>(), this.delay.Value);
                    cSystem.AudioMgr.SetPitch(this.storeResult.Value, this.pitch.Value);
                    cSystem.AudioMgr.SetLoop(this.storeResult.Value, this.loop.Value);
                    cSystem.AudioMgr.SetVolume(this.storeResult.Value, this.volume.Value);
                    break;

                // AssetBundleから読込。
                case DORRELOR_PlaySound.eSoundType.AssetBundle:
                    // -1 marks the ID as not yet known, because the helper only reports its ID
                    // through the callback.
                    this.storeResult.Value = -1;

                    var go = new GameObject("Pm_DORRELOR_Sound");

                    var ps2 = go.AddComponent<cPlaySound>();
                    ps2.AssetBundleName = this.assetBundleName.Value;
                    ps2.SoundName = this.assetName.Value;
                    ps2.RegisterPitch = this.pitch.Value;
                    ps2.IsRegisterLoop = this.loop.Value;
                    ps2.RegisterVolume = this.volume.Value;
                    ps2.Delay = this.delay.Value;
                    ps2.IsFinishedDestroy = this.finishedDestroySelf.Value;

                    // This callback can run after Finish has been called. States that read
                    // storeResult right away may still see -1.
                    ps2.AddPlayEvent((id) => { this.storeResult.Value = id; });

                    ps2.Play();
                    break;
            }
            

            Finish();
        }

        /// <summary>
        /// 入力データの入力エラーチェック。
        /// </summary>
        /// <returns>入力エラー内容。入力エラーが無ければnull</returns>
        public override string ErrorCheck()
        {
            bool err = false;
            var buf = new StringBuilder();

            switch (this.playType)
            {
                case DORRELOR_PlaySound.eSoundType.AssetBundle:
                    // Both names are needed; either one null or empty is reported.
                    if (string.IsNullOrEmpty(this.assetBundleName.Value)
                        || string.IsNullOrEmpty(this.assetName.Value))
                    {
                        err = true;
                        buf.AppendLine("サウンドデータを設定してください。");
                    }
                    break;

                case DORRELOR_PlaySound.eSoundType.Resources:
                    if (this.gameObject.Value == null)
                    {
                        err = true;
                        buf.AppendLine("サウンドデータを設定してください。");
                    }
                    break;

                // Catches a playType value outside the two enum members, for example one cast from
                // an integer.
                default:
                    err = true;
                    buf.AppendLine("不明なサウンドタイプです。");
                    break;
            }

            // Volume must lie from 0 to 1 inclusive; for example 1.2 adds the "1以下" message. The
            // range checks run even when a source error was already found, so every problem is
            // listed.
            if (this.volume.Value < 0f)
            {
                err = true;
                buf.AppendLine("音量を0以上にしてください。");
            }
            else if (this.volume.Value > 1f)
            {
                err = true;
                buf.AppendLine("音量を1以下にしてください。");
            }

            // Pitch is accepted from -3 to 3 inclusive.
            if (this.pitch.Value < -3f)
            {
                err = true;
                buf.AppendLine("音程を-3以上にしてください。");
            }
            else if (this.pitch.Value > 3f)
            {
                err = true;
                buf.AppendLine("音程を3以下にしてください。");
            }
            if (this.delay.Value < 0f)
            {
                err = true;
                buf.AppendLine("遅延を0以上にしてください。");
            }
            // Each problem is one line of the message. Null means no errors were found.
            return (err ? buf.ToString() : null);
        }
    }
}
