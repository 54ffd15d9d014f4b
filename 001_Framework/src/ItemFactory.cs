/*
 * Builds scene objects from item configs. Create names a loaded GameObject after its config ID and
 * then, by Sort, parents it into a lazily built hierarchy and attaches the touch components it
 * needs. The hierarchy is Box with a Model branch (Env, Platform) and a Music branch (BGM, Audio,
 * Record). Placing a platform also adds an Objects node under it, and every doll or item must go
 * under that node. A platform therefore has to be created before any item, and placing a new
 * platform removes the old one.
 */
using UnityEngine;
using Framework;
using Lean.Touch;
using Lean.Common;

/// <summary>
/// 工厂模式：各个模型差别不大，实例化go，通过go创建相应的组件
/// </summary>
public class ItemFactory : Singleton<ItemFactory>
{// 工厂模式
    public Transform Box;
    public Transform Env;
    public Transform Platform;
    public Transform Objects;

    public Transform BGM;
    public Transform Audio;
    public Transform Record;

    public void Create(GameObject _Obj,object _Param)
    {
        // _Param is expected to be an ItemConfig. The object is renamed to its ID, and sorts
        // outside the listed ones are left unparented and without components.
        ItemConfig _Config = _Param as ItemConfig;
        _Obj.name = _Config.ID;

        switch (_Config.Sort)
        {
            case "Env":
                CreateEnv(_Obj, _Config);
                break;
            case "Doll":
            case "BigItem":
            case "SmallItem":
                CreateItem(_Obj, _Config);
                break;
            case "CreativeItem":
                CreativeItem(_Obj, _Config);
                break;
            case "Platform":
                CreatePlatform(_Obj, _Config);
                break;
            default:
                break;
        }

    }

    public bool SetParent(Transform _Tran,string _Sort)
    {
        // Unity's null check also catches a destroyed Box, so the hierarchy is rebuilt if it was
        // removed.
        if(null == Box)
        {
            CreateRoot();
        }
        switch(_Sort)
        {
            case "Env":
                _Tran.SetParent(Env);
                return true;
            case "Platform":
                _Tran.SetParent(Platform);
                // Each platform gets a fresh Objects child and the field now points to it, so
                // later items land on the newest platform.
                Objects = new GameObject("Objects").transform;
                Objects.SetParent(_Tran);
                return true;
            case "Doll":
            case "BigItem":
            case "SmallItem":
            case "CreativeItem":
                // Items need a platform's Objects node; without one, nothing is parented and false
                // is returned.
                if (null == Objects)
                {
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

            default:
                return false;
        }
    }

    private void CreateRoot()
    {
        if (Box != null)
        {
            Object.DestroyImmediate(Box);
        }

        Box = new GameObject("Box").transform;
        Transform _Model = new GameObject("Model").transform;
        Transform _Music = new GameObject("Music").transform;
        Env = new GameObject("Env").transform;
        Platform = new GameObject("Platform").transform;
        // PlatformRot is attached to the Platform container, not to each platform.
        Platform.gameObject.AddComponent<PlatformRot>();

        BGM = new GameObject("BGM").transform;
        Audio = new GameObject("Audio").transform;
        Record = new GameObject("Record").transform;

        Env.SetParent(_Model);
        Platform.SetParent(_Model);

        BGM.SetParent(_Music);
        Audio.SetParent(_Music);
        Record.SetParent(_Music);

        _Model.SetParent(Box);
        _Music.SetParent(Box);

    }

    ///------------创建容器：都设置好位置、ItemColor组件、setparent
    //Env：设置位置
    private void CreateEnv(GameObject _Obj, ItemConfig _Config)
    {
        SetParent(_Obj.transform, "Env");
    }

    //Platform：只能有一个，设置位置，获取删除选中事件，
    private void CreatePlatform(GameObject _Obj, ItemConfig _Config)
    {
        if (null == Box)
        {
            CreateRoot();
        }
        // Object.Destroy takes effect at the end of the frame, so childCount stays fixed during
        // the loop and every old platform is removed.
        if (Platform.childCount != 0)
        {
            for (int i = 0; i < Platform.childCount; i++)
            {
                Object.Destroy(Platform.GetChild(i).gameObject);
            }
        }
        SetParent(_Obj.transform, "Platform");
        _Obj.transform.position = Vector3.zero;
        _Obj.transform.localScale = Vector3.one;

        #region 获取到选中事件：无选中时可拖拽删除，选中后不能靠任何手势拖拽删除
        LeanSelectable _Selectable = _Obj.AddComponent<LeanSelectableByFinger>();
        ItemDragSimple _Drag = _Obj.AddComponent<ItemDragSimple>();
        LeanPinchScale _Scale = _Obj.AddComponent<LeanPinchScale>();

        // Drag and pinch act only while the platform is selected through LeanSelectableByFinger.
        _Drag.Use.RequiredSelectable = _Selectable;//选中后才可旋转移动
        _Scale.Use.RequiredSelectable = _Selectable;
        #endregion
    }

    //Doll、SmallItem、BigItem：都实例化到Platform下，设置位置，
    private void CreateItem(GameObject _Obj, ItemConfig _Config)
    {
        if (null == Objects)//Platform还未创建
        {
            // In this case nothing is attached: the object stays unparented and without touch
            // components.
            Debug.LogError("先放平台");
            return;
        }
        SetParent(_Obj.transform, _Config.Sort);
        _Obj.transform.localScale = Vector3.one;

        #region 设置选择事件：无选中时不能旋转、移动，选中后可以旋转、移动
        // The item gets a finger selectable, Lean twist rotation and ItemDragComplex, and both
        // gesture components respond only once it is selected.
        LeanSelectable _Selectable = _Obj.AddComponent<LeanSelectableByFinger>();
        LeanTwistRotate _Rotate = _Obj.AddComponent<LeanTwistRotate>();
        ItemDragComplex _Translate = _Obj.AddComponent<ItemDragComplex>();

        _Rotate.Use.RequiredSelectable = _Selectable;//选中后才可旋转移动
        _Translate.Use.RequiredSelectable = _Selectable;
        #endregion
    }

    //CreativeItem：创建成功后放到Objects下，设置位置，设置选中事件，替换材质事件，
    private void CreativeItem(GameObject _Obj, ItemConfig _Config)
    {
        CreateItem(_Obj, _Config);
        // Creative items are built like other items and also get ItemColor so their tint can be
        // changed.
        _Obj.AddComponent<ItemColor>();
    }

}
