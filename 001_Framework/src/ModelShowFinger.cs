/*
 * Lets the user inspect a model by touch. It adds a pinch-scale component and clamps the scale
 * between 0.8 and 1.2 every frame. While no finger is down it spins the model slowly about Y, and
 * while exactly one finger drags it turns the model around its mesh's bounds centre. With two or
 * more fingers neither rotation runs, and the pinch component handles scaling.
 */
using Lean.Touch;
using UnityEngine;

/// <summary>
/// 模型放大缩小旋转
/// </summary>
public class ModelShowFinger : MonoBehaviour
{
    public float fingerSpeed = 10f;
    public float rotateSpeed = 20f;//自动旋转速度
    public LeanFingerFilter Use = new LeanFingerFilter(false);

    MeshRenderer modelMesh;
    // Start is called before the first frame update
    void Start()
    {
        var pitchScale = gameObject.AddComponent<CustomPitchScale>();
        pitchScale.Use.IgnoreStartedOverGui = false;
        pitchScale.LimitSize = true;
        // The first MeshRenderer under this object gives the pivot for finger rotation;
        // FingerRorate reads its bounds on every drag.
        modelMesh = gameObject.GetComponentInChildren<MeshRenderer>();
    }
    void Update()
    {
        //模型缩放限制
        if (transform.localScale.x > 1.2f)
        {
            transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }
        else if (transform.localScale.x < 0.8f)
        {
            transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        }
        //Y方向旋转
        if (LeanTouch.Fingers.Count < 1)
        {
            transform.Rotate(-Vector3.up * rotateSpeed * Time.deltaTime);
        }
        else
        {
            if (LeanTouch.Fingers.Count == 1)
            {
                //手指选择
                FingerRorate();
            }
        }
    }

	/// <summary>
	/// 单手指操控旋转
	/// </summary>
	void FingerRorate()
	{
		Vector2 dir = LeanGesture.GetScreenDelta(Use.UpdateAndGetFingers(false));
		if (dir != Vector2.zero)
		{
			Vector3 rayDir = dir.normalized;
			float xp = Mathf.Abs(rayDir.x);
			float yp = Mathf.Abs(rayDir.y);
			// A drag counts as diagonal when its x and y parts are close in size. For example, a
			// direction of (0.6, 0.8) gives 0.2 < 0.7, so the model turns about the drag direction
			// rotated 90 degrees. A direction such as (1, 0) gives 1, so it falls through to a
			// fixed axis chosen by the larger component.
			if (Mathf.Abs(xp - yp) < 0.7)
			{
				rayDir = Quaternion.AngleAxis(90f, Vector3.back) * rayDir;
				this.transform.RotateAround(modelMesh.bounds.center, rayDir, dir.magnitude * fingerSpeed * Time.deltaTime);
				return;
			}
			if (Mathf.Abs(dir.x) > Mathf.Abs(dir.y))
			{
				if (dir.x > 0)
				{
					transform.RotateAround(modelMesh.bounds.center, Vector3.down, dir.magnitude * fingerSpeed * Time.deltaTime);
				}

				if (dir.x < 0)
				{
					transform.RotateAround(modelMesh.bounds.center, Vector3.up, dir.magnitude * fingerSpeed * Time.deltaTime);
				}
			}
			else
			{
				if (dir.y < 0)
				{
					transform.RotateAround(modelMesh.bounds.center, Vector3.left, dir.magnitude * fingerSpeed * Time.deltaTime);
				}

				if (dir.y > 0)
				{
					transform.RotateAround(modelMesh.bounds.center, Vector3.right, dir.magnitude * fingerSpeed * Time.deltaTime);
				}
			}
		}
	}
}
