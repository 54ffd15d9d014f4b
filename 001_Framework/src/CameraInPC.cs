/*
 * Shows a desktop or editor webcam feed on a plane parented to a Unity camera at a fixed distance
 * of 500, scaled to cover the view without distorting the feed. Start builds the hidden plane and
 * runs Adjust. Adjust caches the aspect and screen size, reopens the webcam through
 * CreateWebCamera, waits for its first frame and then sets the plane scale from the feed's actual
 * size. Update restarts Adjust only when both the camera aspect and the screen size differ from
 * the cached values. It reveals the plane after the first frame arrives.
 */
using UnityEngine;
using System.Collections;

public class CameraInPC : MonoBehaviour
{
	public Camera m_Cam;

	//! 是否前置
	public bool m_IsFront = false;

	//! 宽高
	private float m_TextureWidth;
	private float m_TextureHeight;

	//! 摄像头
	public WebCamTexture m_WebCam = null;

	//! 屏幕宽高比
	private float m_Asp;

	private bool m_IsShow = false;

	//! 原屏幕尺寸
	private float m_ScreenWidth;
	private float m_ScreenHeight;

	private float m_HalfHeight = 0;

	private const float c_MaxHeight = 720;
	private const float c_WHRate = 16.0f / 9.0f;
	private const float c_HorizontalLength = 500;

	private MeshRenderer m_Render = null;

	private Transform m_PanelTrans = null;

	void Start()
	{
		m_Asp = m_Cam.aspect;
		//  获取屏幕宽高
		m_ScreenWidth = Screen.width;
		m_ScreenHeight = Screen.height;

		GameObject _Panel = GameObject.CreatePrimitive(PrimitiveType.Plane);
		m_IsShow = false;
		_Panel.SetActive(false);
		_Panel.GetComponent<MeshCollider>().enabled = false;
		m_PanelTrans = _Panel.transform;
		m_Render = _Panel.GetComponent<MeshRenderer>();
		m_Render.material = new Material(Shader.Find("Legacy Shaders/Diffuse"));
		m_PanelTrans.SetParent(m_Cam.transform);
		_Panel.layer = m_Cam.gameObject.layer;
		m_PanelTrans.localPosition = Vector3.forward * c_HorizontalLength;
		m_PanelTrans.localEulerAngles = new Vector3(90, 0, 180);

		StartCoroutine(Adjust());
	}

	void OnDestroy()
	{
		if(null != m_PanelTrans)
		{
			Destroy(m_PanelTrans.gameObject);
		}
		ReleaseWebCamera();
	}

	void Update()
	{
		if(m_Asp != m_Cam.aspect )
		{
			if(m_ScreenHeight != Screen.height ||
			 	m_ScreenWidth != Screen.width)
            {
                StartCoroutine(Adjust());
            }
		}

        if (!m_IsShow &&
            null != m_WebCam &&
            m_WebCam.didUpdateThisFrame)
        {
            m_IsShow = true;
            m_PanelTrans.gameObject.SetActive(true);
        }
    }


	IEnumerator Adjust()
	{
		m_Asp = m_Cam.aspect;
		m_ScreenWidth = Screen.width;
		m_ScreenHeight = Screen.height;

		// The requested height is the screen width capped at 720, so a 1920-wide screen asks for
		// 1280x720.
		m_TextureHeight = m_ScreenWidth;
		m_TextureHeight = m_TextureHeight > c_MaxHeight ? c_MaxHeight : m_TextureHeight;
		m_TextureWidth = m_TextureHeight * c_WHRate;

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

		// Half the visible height at the panel distance is computed once and reused, so later
		// changes to the field of view do not affect it.
		if(m_HalfHeight <= 0 )
		{
			m_HalfHeight = c_HorizontalLength * Mathf.Tan(m_Cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
		}
		
		// With a 60 degree field of view the half height is about 288.7, so the visible height is
		// about 577. With aspect 1.6 and a 1280x720 feed, the width is max(924, 1026) = 1026 and
		// the height is 577, so the plane covers the view and keeps the feed's 16:9 shape.
		float _Wid = Mathf.Max(m_HalfHeight * 2 * m_Asp, m_HalfHeight * 2 * m_TextureWidth / m_TextureHeight);
		float _Hei = _Wid * m_TextureHeight / m_TextureWidth;

		// The divisions by 10 reflect the plane primitive's 10 units per side.
		m_PanelTrans.localScale = new Vector3(_Wid / 10, 1, _Hei / 10);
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

			// An adjustment started while this one waited may have opened a camera already.
			ReleaseWebCamera();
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
