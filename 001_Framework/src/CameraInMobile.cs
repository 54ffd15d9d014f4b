/*
 * Shows a mobile device's camera feed on a plane parented to a Unity camera, sized to fill the
 * view and turned to follow the feed's reported rotation. Start runs the Init coroutine, which
 * builds a hidden plane, opens a WebCamTexture through CreateWebCamera and waits for its first
 * frame. Init then derives the panel scale and the landscape and portrait positions. Update reruns
 * UpdatePanel whenever the feed rotation or the camera aspect differs from the cached values, and
 * reveals the plane once a frame has arrived. OnDestroy removes the plane and stops the feed.
 */
using UnityEngine;
using System.Collections;

//! 移动延
public class CameraInMobile : MonoBehaviour
{
	public Camera m_Cam;
	public bool m_IsFront = false;//是否前置

	//! 宽高
	private float m_TextureWidth;
	private float m_TextureHeight;

	//! 画布旋转量
	private Vector3 m_OriginTrans = Vector3.one;

	//! 摄像头
	public WebCamTexture m_WebCam = null;
	//! 宽高比
	private float m_WHRate = 16.0f / 9.0f;

	//! 屏幕宽高比
	private float m_Asp;

	private bool m_IsShow = false;

	private float m_CamAngle = 0;

	private const float c_MaxHeight = 720;

	/// <summary>
	/// Panel distance along the camera's forward axis in landscape; the panel size in Init is
	/// derived from it so the plane still fills the view.
	/// </summary>
	private const float c_HorizontalLength = 500;
	private Vector3 m_VerticalPos = Vector3.zero;
	private Vector3 m_HorizontalPos = Vector3.zero;

	private MeshRenderer m_Render = null;
	private Transform m_PanelTrans = null;

	void Start()
	{
		StartCoroutine(Init());
	}

	void OnDestroy()
	{
		if(null != m_PanelTrans)
		{
			DestroyImmediate(m_PanelTrans.gameObject);
		}

		ReleaseWebCamera();
	}

	void Update()
	{
		if(IsScreenChange())
		{
			UpdatePanel();
		}

        if (!m_IsShow &&
            null != m_WebCam &&
            m_WebCam.didUpdateThisFrame)
        {
            m_IsShow = true;
            m_PanelTrans.gameObject.SetActive(true);
        }
    }

	bool IsScreenChange()
	{
		if(null != m_WebCam)
		{
			// The cached angle and aspect are written only by UpdatePanel, so this stays true
			// until UpdatePanel has run with the current values.
			if(m_WebCam.videoRotationAngle != m_CamAngle ||
			 	m_Asp != m_Cam.aspect)
			{
				return true;
			}
		}
		return false;
	}

	void UpdatePanel()
	{
		m_Asp = m_Cam.aspect;
		m_CamAngle = m_WebCam.videoRotationAngle;

		Vector3 _EulerAngle = m_PanelTrans.localEulerAngles;
		// The x rotation tracks the feed rotation: a reported 0 gives (90, -90, 90) and a reported
		// 90 gives (0, -90, 90).
		_EulerAngle = new Vector3(90 - m_CamAngle, -90, 90);
		m_PanelTrans.localEulerAngles = _EulerAngle;


		if(m_IsFront)
		{
			// Mirroring starts each time from the unmirrored scale that Init saved, so repeated
			// calls do not flip it back and forth; at 90 or 270 degrees the z axis is negated
			// instead of x.
			Vector3 _NewScale = m_OriginTrans;
			if(m_WebCam.videoRotationAngle == 90 ||
				m_WebCam.videoRotationAngle == 270)
			{
				_NewScale.z = -_NewScale.z;
			}else
			{
				_NewScale.x = -_NewScale.x;
			}
			m_PanelTrans.localScale = _NewScale;
		}

		// An aspect above 1 is landscape and uses the fixed distance; otherwise the portrait
		// distance computed in Init is used.
		m_PanelTrans.localPosition = m_Cam.aspect > 1 ? m_HorizontalPos : m_VerticalPos;
	}

	IEnumerator Init()
	{
		GameObject _Panel = GameObject.CreatePrimitive(PrimitiveType.Plane);
		m_IsShow = false;

		_Panel.SetActive(false);
		_Panel.GetComponent<MeshCollider>().enabled = false;

		yield return null;

		m_PanelTrans = _Panel.transform;
		m_Render = _Panel.GetComponent<MeshRenderer>();
		m_Render.material = new Material(Shader.Find("Legacy Shaders/Diffuse"));
		m_PanelTrans.SetParent(m_Cam.transform);
		_Panel.layer = m_Cam.gameObject.layer;
		m_HorizontalPos = Vector3.forward * c_HorizontalLength;
		m_PanelTrans.localEulerAngles = new Vector3(90, -90, 90);

		// The requested size uses the shorter screen side capped at 720; a 1080x1920 screen gives
		// a height of 720 and a width of 1280 at 16:9.
		m_TextureHeight = Screen.height < Screen.width ? Screen.height : Screen.width;
		m_TextureHeight = m_TextureHeight > c_MaxHeight ? c_MaxHeight : m_TextureHeight;
		m_TextureWidth = m_TextureHeight * m_WHRate;

		yield return null;

		ReleaseWebCamera();

		yield return null;

		yield return CreateWebCamera();

		// Until its first frame arrives the camera reports a placeholder size, so the size is read
		// only after that.
		while(null != m_WebCam && !m_WebCam.didUpdateThisFrame)
		{
			yield return null;
		}

		if(null == m_WebCam)
		{
			yield break;
		}

		m_TextureWidth = m_WebCam.width;
		m_TextureHeight = m_WebCam.height;

		if(RuntimePlatform.Android == Application.platform)
		{
			// On Android the feed's own ratio replaces the 16:9 default; other platforms keep 16:9
			// for sizing.
			m_WHRate = m_TextureWidth / m_TextureHeight;
		}

		// The screen ratio is long side over short side in either orientation, about 1.78 for
		// 16:9. With a 60 degree field of view, tan 30° ≈ 0.577, so the visible height at distance
		// 500 is about 577. The width takes the larger of that height times the screen ratio or
		// times the feed ratio, and the height follows from the feed ratio, so the image is not
		// stretched.
		float _ScreenRate = m_Cam.aspect > 1 ? m_Cam.aspect : 1 / m_Cam.aspect;
		float _HalfFov = Mathf.Tan(m_Cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
		float _PanelHor = c_HorizontalLength * _HalfFov * 2;
		float _PanelWidth = Mathf.Max(_PanelHor * _ScreenRate, _PanelHor * m_WHRate);
		_PanelHor = _PanelWidth / m_WHRate;
		if(RuntimePlatform.IPhonePlayer == Application.platform)
		{
			// The Unity plane primitive is 10 units across, hence the division by 10; on iOS the z
			// scale is negated.
			m_PanelTrans.localScale = new Vector3(_PanelWidth / 10, 1, -_PanelHor / 10);
		}else
		{
			m_PanelTrans.localScale = new Vector3(_PanelWidth / 10, 1, _PanelHor / 10);
		}
		m_OriginTrans = m_PanelTrans.localScale;
		// This is the distance at which the panel width exactly equals the visible height, used in
		// portrait.
		m_VerticalPos = Vector3.forward * _PanelWidth / 2 / _HalfFov; 

		yield return null;

		UpdatePanel();

		yield return null;
	}

	IEnumerator CreateWebCamera()
	{
		yield return Application.RequestUserAuthorization(UserAuthorization.WebCam);
		if (Application.HasUserAuthorization(UserAuthorization.WebCam))
		{
			WebCamDevice[] devices = WebCamTexture.devices;
			if (devices == null || devices.Length == 0)
            {
                Debug.LogError("Not Support Camera.");
                yield break;
            }

			string _CamName = "";
			for (int i = 0; i < devices.Length; i++)
			{
				// The first device whose facing matches is taken; if none matches, the first
				// device is used.
				if(devices[i].isFrontFacing == m_IsFront)
				{
					_CamName = devices[i].name;
					break;
				}
			}

			if("" == _CamName )
			{
				_CamName = devices[0].name;
			}

			yield return null;

			// The requested size and 60 fps come from Init's screen-based estimate; Init reads the
			// actual size after the first frame.
			m_WebCam = new WebCamTexture(_CamName, (int)m_TextureWidth, (int)m_TextureHeight, 60);
			m_WebCam.Play();

			yield return null;

			m_Render.material.mainTexture = m_WebCam;
		}
	}

	void ReleaseWebCamera()
	{
		if(null == m_WebCam)
		{
			return;
		}
 
		m_WebCam.Stop();
		m_WebCam = null;
	}
}
