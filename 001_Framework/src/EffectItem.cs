/*
 * Drives a child Animator and a child ParticleSystem as one on/off effect on top of BaseEffect.
 * Start puts both into a stopped state once, guarded by isInit. Play and Stop call the base class
 * and then switch only when isPlay differs, while ToPlay and ToStop switch every time. Stopping
 * with an Animator rewinds it to "base" and disables it 0.2 seconds later through the invoked stop
 * method.
 */
using UnityEngine;

public class EffectItem : BaseEffect
{
    private Animator _base_Ani;
    /// <summary>
    /// Found lazily among the children on first access; if none exists, the search runs again on
    /// each later access.
    /// </summary>
    private Animator Base_Ani
    {
        get
        {
            if (_base_Ani == null)
            {
                _base_Ani = transform.GetComponentInChildren<Animator>();
            }
            return _base_Ani;
        }
    }
    private ParticleSystem eff;
    private ParticleSystem Eff
    {
        get
        {
            if(eff == null)
            {
                eff = transform.GetComponentInChildren<ParticleSystem>();
            }
            return eff;
        }
    }

    override public void Awake()
    {
        base.Awake();
    }

    override public void Start()
    {
        base.Start();
        // ToPlay and ToStop also set isInit, so an effect already played or stopped before Start
        // runs is not reset here.
        if (isInit)
        {
            return;
        }
        isInit = true;
        if (Base_Ani != null)
        {
            Base_Ani.enabled = false;
        }
        if (Eff != null)
        {
            Eff.Stop(true);
        }
    }

    override public void Play()
    {
        base.Play();
        if (isPlay)
        {
            return;
        }
        ToPlay();
    }

    public void ToPlay()
    {
        isInit = true;
        isPlay = true;
        if (Base_Ani != null)
        {
            // Cancels a pending delayed stop, so a quick stop-then-play does not disable the
            // Animator right after it was enabled again.
            CancelInvoke("stop");
            Base_Ani.enabled = true;
            Base_Ani.CrossFade("loop",0.1f);
        }
        if (Eff != null)
        {
            Eff.Play(true);
        }
    }

    override public void Stop()
    {
        base.Stop();
        if (!isPlay)
        {
            return;
        }
        ToStop();
    }

    public void ToStop()
    {
        isInit = true;
        isPlay = false;
        // Without an Animator the particles are stopped at once; with one, by the delayed stop.
        if (Base_Ani != null)
        {
            Base_Ani.Play("base", 0, 0);
            // Invoke finds the method by name, so this string must match the private stop method.
            Invoke("stop",0.2f);
        }
        else
        {
            stop();
        }
    }
    private void stop()
    {
        if (Base_Ani != null)
        {
            Base_Ani.enabled = false;
        }
        if (Eff != null)
        {
            Eff.Stop(true);
        }
    }

    override public void OnClickThis()
    {
        base.OnClickThis();
    }
}
