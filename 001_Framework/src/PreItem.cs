/*
 * Places catalogue items in the scene through a temporary helper object under a shared PreMG root.
 * SetPreItem handles a drop from the bag; SetInitItem also passes scale, rotation, colour and a
 * completion callback and sets isInit. AddPreBox shows a loading placeholder for every sort except
 * Env, starts the Addressables load and arms a 10-second timeout. Whichever of the load callback
 * or the timeout reaches SetOver first destroys the helper, clears EditorMG's downloading flag and
 * runs the callback. isOver makes any later call to SetOver do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class PreItem : MonoBehaviour
{
    /// <summary>
    /// The target position comes from v3 in both modes. s3 and q4 are applied only in isInit mode,
    /// and c3 only to non-platform models loaded in isInit mode.
    /// </summary>
    public BagItem bagItem;
    public ItemConfig ItemConfig;
    public Vector3 v3 = Vector3.zero;
    public Vector3 s3 = Vector3.one;
    public Quaternion q4 = new Quaternion();
    public Color c3 = Color.white;
    private GameObject _pre;
    /// <summary>
    /// Set only by SetOver, so its cleanup body runs once.
    /// </summary>
    private bool isOver;

    /// <summary>
    /// When true, results are recorded on EditorMG directly instead of going through CreatePart.
    /// </summary>
    private bool isInit;
    private Action action;

    public static void SetPreItem(BagItem _item, Vector3 v3)
    {
        // GameObject.Find matches active objects by name; a new PreMG root is created when none is
        // found.
        GameObject go = GameObject.Find("PreMG");
        if (go == null)
        {
            go = new GameObject("PreMG");
        }

        GameObject prei = new GameObject("pi");
        prei.transform.SetParent(go.transform);
        PreItem pi = prei.AddComponent<PreItem>();
        pi.bagItem = _item;
        pi.ItemConfig = _item.ItemConfig;
        pi.v3 = v3;

        pi.AddPreBox();
    }

    public static void SetInitItem(ItemConfig _item, Vector3 v3, Quaternion _q4, Vector3 _s3, Color _c3, Action act)
    {
        GameObject go = GameObject.Find("PreMG");
        if (go == null)
        {
            go = new GameObject("PreMG");
        }

        GameObject prei = new GameObject("pi");
        prei.transform.SetParent(go.transform);
        PreItem pi = prei.AddComponent<PreItem>();
        pi.ItemConfig = _item;
        pi.v3 = v3;
        pi.q4 = _q4;
        pi.s3 = _s3;
        pi.c3 = _c3;
        pi.isInit = true;
        pi.action = act;

        pi.AddPreBox();
    }

    /// <summary>
    /// ItemConfig must be set before this call. A sort outside the listed cases creates nothing,
    /// but SetOver is still scheduled.
    /// </summary>
    public void AddPreBox()
    {
        switch (ItemConfig.Sort)
        {

            case "Platform":
                GameObject goPrei1 = Resources.Load("Models/gfbox/prefab/dzloading") as GameObject;

                _pre = Instantiate(goPrei1);
                _pre.name = ItemConfig.ID;
                Framework.Single<ItemFactory, Framework.NewCreator<ItemFactory>>.Ins.Create(_pre, ItemConfig);

                // The platform downloading flag is set in both modes, while the Env flag below is
                // set only for bag drops.
                EditorMG.Self.IsPlatformDownLoading = true;
                _pre.transform.position = v3;
                if (isInit)
                {
                    _pre.transform.localScale = s3;
                    _pre.transform.rotation = q4;
                }
                StartDownload(true);
                break;
            case "Env":
                if (!isInit)
                    EditorMG.Self.IsEnvDownLoading = true;
                StartDownloadSky();
                break;

            case "Doll":
            case "SmallItem":
            case "BigItem":
            case "CreativeItem":
                GameObject goPrei = Resources.Load("Models/gfbox/prefab/loading") as GameObject;

                _pre = Instantiate(goPrei);
                _pre.name = ItemConfig.ID;
                Framework.Single<ItemFactory, Framework.NewCreator<ItemFactory>>.Ins.Create(_pre, ItemConfig);
                _pre.transform.position = v3;
                if (isInit)
                {
                    _pre.transform.localScale = s3;
                    _pre.transform.rotation = q4;
                }
                StartDownload(false);

                break;

        }

        // Invoke calls SetOver by name after 10 seconds whether or not the load has finished; a
        // load that completes first calls SetOver itself.
        Invoke("SetOver", 10);

    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the flag resets and the action below still
    /// run. The action also fires on the timeout path.
    /// </summary>
    private void SetOver()
    {
        if (!isOver)
        {
            isOver = true;
            Destroy(gameObject);
            if (ItemConfig.Sort == "Env")
            {
                EditorMG.Self.IsEnvDownLoading = false;
            }
            else if (ItemConfig.Sort == "Platform")
            {
                EditorMG.Self.IsPlatformDownLoading = false;
            }

            if (action != null)
                action();
        }
    }

    private void StartDownload(bool isPlatform)
    {
        if (!isOver)
        {
            // The arguments are no parent, not in world space, and with the handle tracked. Once
            // the model exists, the placeholder is destroyed and the real object gets ItemFactory
            // setup.
            Addressables.InstantiateAsync(ItemConfig.Model, null, false, true).Completed += (ret) =>
            {
                try
                {
                    if (ret.Status == AsyncOperationStatus.Succeeded)
                    {
                        if (_pre != null)
                            Destroy(_pre);
                        Framework.Single<ItemFactory, Framework.NewCreator<ItemFactory>>.Ins.Create(ret.Result, ItemConfig);

                        // Bag drops go to EditorMG.CreatePart. In isInit mode the given scale and
                        // rotation are applied, and the config is recorded as _used_Platform or
                        // appended to _used_Part with its colour set.
                        if (!isInit)
                            EditorMG.Self.CreatePart(bagItem, ret.Result);
                        else
                        {
                            ret.Result.transform.localScale = s3;
                            ret.Result.transform.rotation = q4;

                            if (isPlatform)
                                EditorMG.Self._used_Platform = ItemConfig;
                            else
                            {
                                EditorMG.Self._used_Part.Add(ItemConfig);
                                EditorMG.Self.SetPartColor(ret.Result.transform, c3);
                            }
                        }

                        ret.Result.transform.position = v3;
                        // PartItem is added last; its Start runs on a later frame, after name,
                        // transform and factory setup are done here.
                        ret.Result.AddComponent<PartItem>();
                    }
                    else
                    {
                        // A failed load still calls CreatePart with null for drops and still
                        // records the config in both modes.
                        TraceLog.Instance.Log("(PreItem.StartDownLoad) 加载模型失败" + ret.ToString(), LogLevel.Error, true);
                        if (!isInit)
                            EditorMG.Self.CreatePart(bagItem, null);

                        if (isPlatform)
                            EditorMG.Self._used_Platform = ItemConfig;
                        else
                            EditorMG.Self._used_Part.Add(ItemConfig);
                    }
                }
                catch (Exception e)
                {
                    TraceLog.Instance.Log("(PreItem.StartDownLoad) 加载模型失败" + e, LogLevel.Error, true);
                }


                SetOver();
            };
        }
    }

    /// <summary>
    /// Sky loads use no placeholder and no ItemFactory.Create. The instance gets SkyBoxUtil and is
    /// parented by sort through ItemFactory.SetParent; in isInit mode both the config and the
    /// object are stored on EditorMG.
    /// </summary>
    private void StartDownloadSky()
    {
        if (!isOver)
        {
            Addressables.InstantiateAsync(ItemConfig.Model, null, false, true).Completed += (ret) =>
            {
                try
                {
                    if (ret.Status == AsyncOperationStatus.Succeeded)
                    {
                        GameObject goSky = ret.Result;
                        goSky.AddComponent<SkyBoxUtil>();
                        Framework.Single<ItemFactory, Framework.NewCreator<ItemFactory>>.Ins.SetParent(goSky.transform, ItemConfig.Sort);

                        if (!isInit)
                            EditorMG.Self.CreatePart(bagItem, ret.Result);
                        else
                        {
                            EditorMG.Self._used_Env = ItemConfig;
                            EditorMG.Self._used_Env_Obj = goSky;
                        }
                    }
                    else
                    {
                        TraceLog.Instance.Log("(PreItem.StartDownloadSky) 加载天空盒失败" + ret.ToString(), LogLevel.Error, true);
                        if (!isInit)
                            EditorMG.Self.CreatePart(bagItem, null);
                        else
                        {
                            EditorMG.Self._used_Env = ItemConfig;
                        }
                    }
                }
                catch (Exception e)
                {
                    TraceLog.Instance.Log("(PreItem.StartDownloadSky) 加载天空盒失败" + e, LogLevel.Error, true);
                }


                SetOver();
            };
        }
    }
}
