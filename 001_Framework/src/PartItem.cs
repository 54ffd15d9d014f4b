/*
 * Per-part behaviour that PreItem adds to a loaded model. On Start it looks up the config by the
 * GameObject's name. For any sort except Platform, it builds a wireframe material, subscribes to
 * EditorMG's part-state broadcast and applies the current LockMode to the twist-rotate component.
 * The broadcast string chooses between wire rendering, collider locking and twist toggling.
 * Renderers and colliders are gathered on first use and cached, so the cached lists reflect the
 * hierarchy at that moment.
 */
using Lean.Touch;
using System.Collections.Generic;
using UnityEngine;

public class PartItem : MonoBehaviour
{
    public List<Collider> m_Colliders = new List<Collider>();
    private List<MeshRenderer> m_Renderders = new List<MeshRenderer>();
    private Material m_WireMat;
    private Material[] m_OriginMats;
    private LeanTwistRotate m_Twist;

    private bool isInit, isInitLock;
    private ItemConfig ic;
    private bool isPlatform;
    private BaseEffect be;
    /// <summary>
    /// Platforms skip all of this: they get no wire material and no subscription, so part-state
    /// broadcasts never reach them.
    /// </summary>
    void Start()
    {
        ic = Framework.Single<Framework.Controller, Framework.NewCreator<Framework.Controller>>.Ins.ItemConfigCtl.GetConfigByID(gameObject.name);
        if (ic != null && ic.Sort == "Platform")
            isPlatform = true;

        if (!isPlatform)
        {
            m_Twist = gameObject.GetComponent<LeanTwistRotate>();

            Shader sh = Shader.Find("Custom/WireFrame");
            m_WireMat = new Material(sh);

            EditorMG._g_ChangePart += ChangeThisState;

            SetTwist((Framework.Single<Framework.Data, Framework.NewCreator<Framework.Data>>.Ins.LockMode));

            // Only configs that are clickable or looping get an EffectItem. Without one, OnClick
            // does nothing.
            if (ic.PlayCtlMode.Clickable || ic.PlayCtlMode.Loopable)
            {
                be = gameObject.AddComponent<EffectItem>();
            }
        }
    }

    /// <summary>
    /// The wire material was made with new Material and is owned by this component, so it is
    /// destroyed here. Removing a handler that was never added, as on platforms, has no effect.
    /// </summary>
    private void OnDestroy()
    {
        EditorMG._g_ChangePart -= ChangeThisState;
        if (m_WireMat != null)
        {
            Destroy(m_WireMat);
        }
    }

    public void OnClick()
    {
        if (be != null)
            be.OnClickThis();
    }

    private void ChangeThisState(string str)
    {
        switch (str)
        {
            case "xiankuang":
                SetRenderMode(EditorMG.Self.isXiankuang);
                break;

            case "suo":
                SetLock(true);
                break;

            case "jiesuo":
                SetLock(false);
                break;

            case "gaoji":
                SetTwist(Framework.Single<Framework.Data, Framework.NewCreator<Framework.Data>>.Ins.LockMode);
                break;
        }
    }

    public void SetTwist(bool _LockMode)
    {
        if (m_Twist == null)
            return;

        if (_LockMode)
        {
            m_Twist.enabled = false;
        }
        else
        {
            m_Twist.enabled = true;
        }
    }

    /// <summary>
    /// The first call collects the MeshColliders. GetComponentsInChildren also returns the root's
    /// own collider, so that collider is listed twice; setting enabled twice changes nothing more.
    /// </summary>
    public void SetLock(bool _LockMode)
    {
        if (!isInitLock)
        {
            Collider mv = transform.gameObject.GetComponent<MeshCollider>();
            if (null != mv)
            {
                m_Colliders.Add(mv);
            }
            Collider[] vs = transform.GetComponentsInChildren<MeshCollider>();
            foreach (Collider r in vs)
            {
                m_Colliders.Add(r);
            }
            isInitLock = true;
        }
        foreach (Collider c in m_Colliders)
        {
            // Locked means colliders off, so physics raycasts no longer hit the part.
            c.enabled = !_LockMode;
        }

    }

    /// <summary>
    /// Reading .material gives each renderer its own instance, and that instance is what the
    /// restore puts back. The root renderer is listed twice, and both entries hold the same
    /// original, so the restore stays consistent.
    /// </summary>
    private void SetRenderMode(bool _RenderMode)
    {
        if (!isInit)
        {
            MeshRenderer mv = transform.gameObject.GetComponent<MeshRenderer>();
            if (null != mv)
            {
                m_Renderders.Add(mv);
            }
            MeshRenderer[] vs = transform.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer r in vs)
            {
                m_Renderders.Add(r);
            }
            int _Count = m_Renderders.Count;
            m_OriginMats = new Material[_Count];
            for (int i = 0; i < _Count; i++)
            {
                m_OriginMats[i] = m_Renderders[i].material;
            }
            isInit = true;
        }

        for (int i = 0; i < m_Renderders.Count; i++)
        {
            m_Renderders[i].material = _RenderMode ? m_WireMat : m_OriginMats[i];
        }
    }
}
