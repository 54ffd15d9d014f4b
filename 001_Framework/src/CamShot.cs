/*
 * Picks a platform-specific webcam display component at startup and keeps it so the live texture
 * can be read or the camera swapped. Awake falls back to the main camera when none is assigned.
 * StartCam then adds CameraInPC in an editor or CameraInMobile on Android and iOS, passing on the
 * camera and the facing flag. ChangeCam destroys that component and adds a fresh one.
 */
using UnityEngine;

public class CamShot : MonoBehaviour
{
	public Camera m_Cam;
	public bool m_IsFront = false;
	private Component m_Component = null;

	// Use this for initialization
	void Awake()
	{
		if(null == m_Cam)
		{
			m_Cam = Camera.main;
		}
		StartCam();
	}

	void OnDestroy()
	{
		if(null != m_Component)
		{
			Destroy(m_Component);
		}
	}

	public void StartCam()
	{
		
		if(IsEditor())
		{
			CameraInPC _Com = gameObject.AddComponent<CameraInPC>();
			_Com.m_Cam = m_Cam;
			_Com.m_IsFront = m_IsFront;
			m_Component = _Com;
		}else if(IsMobile())
		{
			CameraInMobile _Com = gameObject.AddComponent<CameraInMobile>();
			_Com.m_Cam = m_Cam;
			_Com.m_IsFront = m_IsFront;
			m_Component = _Com;
		}
	}

	public WebCamTexture Texture()
	{
		if(IsEditor())
		{
			return (m_Component as CameraInPC).m_WebCam;
		}else if(IsMobile())
		{
			return (m_Component as CameraInMobile).m_WebCam;
		}
		// Other platforms have no camera component.
		return null;
	}

	public void ChangeCam()
	{
		if(null != m_Component)
		{
			Destroy(m_Component);
		}
		// Flipping the flag before StartCam makes the new component look for a device with the
		// opposite facing.
		m_IsFront = !m_IsFront;
		StartCam();
	}

	public static bool IsMobile()
	{
		return RuntimePlatform.Android == Application.platform ||
		 	RuntimePlatform.IPhonePlayer == Application.platform;
	}

	public static bool IsEditor()
	{
		return Application.platform == RuntimePlatform.OSXEditor ||
		 	RuntimePlatform.WindowsEditor == Application.platform ||
			RuntimePlatform.LinuxEditor == Application.platform;
	}
}
