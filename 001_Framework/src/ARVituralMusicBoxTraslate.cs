/*
 * Turns its own GameObject in response to finger drags. Start adds a LeanSelectableByFinger, and
 * every frame that does not turn while the object is selected. Otherwise the drag delta of the
 * fingers allowed by Use turns the object about the world vertical axis for mostly sideways drags,
 * or about the world x axis for mostly vertical ones.
 */
using Lean.Common;
using Lean.Touch;
using UnityEngine;


public class ARVituralMusicBoxTraslate : MonoBehaviour
{
    public LeanFingerFilter Use = new LeanFingerFilter(true);
    private LeanSelectableByFinger lsbf;
    /// <summary>
    /// Multiplies drag length and Time.deltaTime to give the turn angle in degrees for each frame.
    /// </summary>
    public float fingerSpeed = 15f;
    public float rotateSpeed = 20f;

    void Start()
    {
        lsbf = gameObject.AddComponent<LeanSelectableByFinger>();

    }

    void Update()
    { 
        FingerRorate();
    }



    void FingerRorate()
    {

        if (lsbf.IsSelected)
        {
            return;
        }

        Vector2 delta = LeanGesture.GetScreenDelta(Use.UpdateAndGetFingers());


        if (delta != UnityEngine.Vector2.zero)
        {
            var deltaXABS = Mathf.Abs(delta.x);
            // For example, a delta of (10, 4) gives 0.4, so the drag counts as sideways. A delta
            // of (0, 5) divides by zero and gives positive infinity, which is not below 1, so the
            // drag counts as vertical.
            if (Mathf.Abs(delta.y) / deltaXABS < 1)
            {
                if (delta.x > 0)
                {
                    this.transform.Rotate(Vector3.down, delta.magnitude * fingerSpeed * Time.deltaTime, Space.World);
                }
                if (delta.x < 0)
                {
                    this.transform.Rotate(Vector3.up, delta.magnitude * fingerSpeed * Time.deltaTime, Space.World);
                }
            }
            else
            {
                if (delta.y < 0)
                {
                    this.transform.Rotate(Vector3.left, delta.magnitude * fingerSpeed * Time.deltaTime, Space.World);
                }
                if (delta.y > 0)
                {
                    this.transform.Rotate(Vector3.right, delta.magnitude * fingerSpeed * Time.deltaTime, Space.World);
                }
            }
        }


    }
}
