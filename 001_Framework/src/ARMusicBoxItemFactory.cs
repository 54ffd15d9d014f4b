/*
 * Builds a fixed scene hierarchy and parents new objects into it by a category string. The
 * hierarchy is Box, holding Model (with Env and Platform) and Music (with BGM, Audio and Record).
 * SetParent calls CreateRoot the first time Box is missing, then picks the target container from
 * the _Sort value. The item categories need the Objects container, and Objects only exists once a
 * transform has been parented under "Platform". So a platform must be placed before any doll or
 * item.
 */
using UnityEngine;

public class ARMusicBoxItemFactory : Framework.Singleton<ARMusicBoxItemFactory> {

    // 构造物体的父物体
    // 定身盒子根节点
    public Transform Box;
    public Transform Env;
    // 物体平面
    public Transform Platform;
    // 管理物体平面上的物体
    public Transform Objects;
    // 背景音
    public Transform BGM;
    // 音效、倒计时
    public Transform Audio;
    // 录音列表
    public Transform Record;


    /// <summary>
    /// @ 为这个类型物体指定父类，需要自定义文件夹的自己新增参数
    /// </summary>
    public bool SetParent(Transform _Tran, string _Sort) {
        // Any category call builds the hierarchy on demand, so callers need not call CreateRoot
        // first.
        if (null == Box) {
            // 构造父物体
            CreateRoot();
        }
        switch (_Sort) {

            case "Env":
                _Tran.SetParent(Env);
                return true;

            case "Platform":
                _Tran.SetParent(Platform);
                
                // Each Platform call makes a fresh Objects node under the given transform and
                // replaces the Objects reference. Later items therefore go under the most recently
                // placed platform.
                GameObject _Objects = new GameObject("Objects");
                Objects = _Objects.transform;
                Objects.SetParent(_Tran);
                
                return true;

            case "Doll":
            case "BigItem":
            case "SmallItem":
            case "CreativeItem":
                // Before any Platform has been parented, items are rejected with false and _Tran
                // keeps its current parent.
                if (null == Objects) {
                    return false;
                }
                _Tran.SetParent(Objects);
                return true;

            case "BGM":
                _Tran.SetParent(BGM);
                return true;

            case "Audio":
                _Tran.SetParent(Audio);
                return true;

            case "Record":
                _Tran.SetParent(Record);
                return true;
        }
        // Unknown categories, including a null _Sort, leave _Tran unparented and return false.
        return false;
    }
    /// <summary>
    /// @ 生成自定义规范的格式目录
    /// </summary>
    public void CreateRoot() {
        // Rebuilding destroys the old tree at once, along with everything that was parented under
        // it.
        if (Box != null) {
            Object.DestroyImmediate(Box.gameObject); }

        GameObject _Box = new GameObject("Box");

        GameObject _Model = new GameObject("Model");
        GameObject _Music = new GameObject("Music");

        /* 模型节点分支 */
        GameObject _Env = new GameObject("Env");
        GameObject _Platform = new GameObject("Platform");
        _Platform.AddComponent(typeof(PlatformRot));
        
        /* 音效节点分支 */
        GameObject _BGM = new GameObject("BGM");
        GameObject _Audio = new GameObject("Audio");
        GameObject _Record = new GameObject("Record");

        Env = _Env.transform;
        Platform = _Platform.transform;

        BGM = _BGM.transform;
        Audio = _Audio.transform;
        Record = _Record.transform;
        
        /* 容器物体 Model */
        Env.SetParent(_Model.transform);
        Platform.SetParent(_Model.transform);

        /* 容器物体 BGM */
        BGM.SetParent(_Music.transform);
        Audio.SetParent(_Music.transform);
        Record.SetParent(_Music.transform);

        /* 模型标记父容器 */
        _Model.transform.SetParent(_Box.transform);
        _Music.transform.SetParent(_Box.transform);

        /* 当前物体父容器 */
        Box = _Box.transform;
    }

}
