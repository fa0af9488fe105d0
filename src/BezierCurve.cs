/*
 * Turns control points into cubic Bezier curves and draws them as on-screen line segments made
 * from UI Images. Each curve uses four points, and each next curve shares the previous curve's
 * last point, so the count is Length / 3. DrawCurve samples the control transforms and creates the
 * segment images on its first call; later calls move and resize the same images.
 * CreateBezierCurvePoints returns sampled points from plain vectors and does not draw anything.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BezierCurve : MonoBehaviour
{
    public Transform[] controlPoints = new Transform[4];
    private List<GameObject> lines = new List<GameObject>(); 
    private int segmentCount = 15;
    private int curveCount;
    public Sprite lineImage; // white square

    [SerializeField]
    private ComputeShader computeBezier;

    [SerializeField]
    private RenderTexture renderTexture;

    // Start is called before the first frame update
    void Start()
    {
        // With 4 points this gives 1 curve, and with 7 it gives 2, where point 3 ends the first
        // curve and starts the second.
        curveCount = controlPoints.Length / 3;
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void DrawCurve()
    {
        // Each segment runs from the previous sample to the next, so the first segment begins at
        // the curve's start point, which is at t = 0.
        Vector3 prev = controlPoints[0].position;
        for (int j = 0; j < curveCount; j++)
        {
            for (int i = 1; i <= segmentCount; i++)
            {
                // t runs from 1/15 up to 1, so each curve gives 15 points and ends exactly on its
                // fourth control point.
                float t = i / (float)segmentCount;
                int nodeIndex = j * 3;
                Vector3 pos = CalculateCubicBezierPoint(t, controlPoints[nodeIndex].position, controlPoints[nodeIndex + 1].position, controlPoints[nodeIndex + 2].position, controlPoints[nodeIndex + 3].position);
            
                if (lines.Count != segmentCount * curveCount)
                {
                    lines.Add(MakeLine(prev.x, prev.y, pos.x, pos.y, Color.red).gameObject);
                }
                else
                {
                    SetRectTransform(lines[j * segmentCount + i - 1].GetComponent<RectTransform>(), prev.x, prev.y, pos.x, pos.y);
                }
                prev = pos;
            }
        }
    }


    /// <summary>
    /// Returns segmentCount points for each curve; the very first control point is not included,
    /// because sampling starts at t = 1/segmentCount.
    /// </summary>
    public Vector3[] CreateBezierCurvePoints(Vector3[] controlPoints, int segmentCount)
    {
        List<Vector3> resultList = new List<Vector3>();
        // A local count, so the curveCount field that DrawCurve reads stays as Start set it.
        int curveCount = controlPoints.Length / 3;
        for (int j = 0; j < curveCount; j++)
        {
            for (int i = 1; i <= segmentCount; i++)
            {
                float t = i / (float)segmentCount;
                int nodeIndex = j * 3;
                Vector3 pos = CalculateCubicBezierPoint(t, controlPoints[nodeIndex], controlPoints[nodeIndex + 1], controlPoints[nodeIndex + 2], controlPoints[nodeIndex + 3]);
                resultList.Add(pos);
            }
        }

        return resultList.ToArray();
    }

    /// <summary>
    /// Adding an Image gives the new object a RectTransform, which is then set up as one coloured
    /// segment under this object's transform.
    /// </summary>
    private RectTransform MakeLine(float ax, float ay, float bx, float by, Color col)
    {
        GameObject go = new GameObject();
        go.name = "line from " + ax + " to " + bx;
        Image goImage = go.AddComponent<Image>();
        goImage.sprite = lineImage;
        goImage.color = col;
        RectTransform rect = go.GetComponent<RectTransform>();

        rect.SetParent(transform);
        // SetParent keeps the world transform by default, so the scale is reset to one; otherwise
        // the parent's scale would change the line's size.
        rect.localScale = Vector3.one;


        SetRectTransform(rect, ax, ay, bx, by);

        return rect;
    }
    
    private void SetRectTransform(RectTransform rect, float ax, float ay, float bx, float by)
    {
        Vector3 a = new Vector3(ax, ay, 0);
        Vector3 b = new Vector3(bx, by, 0);
        // The rect is centred between the two ends and stretched to their distance; for a =
        // (10,10) and b = (0,0) it sits at (5,5) and is about 14.14 long and 2 high.
        rect.position = (a + b) / 2; // acts like pivot
        Vector3 dir = a - b;
        float lineWidth = 2;
        rect.sizeDelta = new Vector3(dir.magnitude, lineWidth); // sets the width of the line
        // The angle comes from the slope in degrees: for dir = (10,10), Atan(1) gives 45°. A slope
        // and its opposite direction give the same angle, which is enough for a line with no
        // arrowhead.
        rect.rotation = Quaternion.Euler(new Vector3(0f, 0f, (180 * Mathf.Atan(dir.y / dir.x) / Mathf.PI))); // sets the rotation
    }

    /// <summary>
    /// Cubic Bernstein form: the weights are u³, 3u²t, 3ut² and t³, and they always add up to 1. At
    /// t = 0 the result is p0, at t = 1 it is p3, and at t = 0.5 the weights are 0.125, 0.375,
    /// 0.375 and 0.125.
    /// </summary>
    private Vector3 CalculateCubicBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
        float u = 1 - t;
        float tt = t * t;
        float uu = u * u;
        float uuu = uu * u;
        float ttt = tt * t;

        Vector3 p = uuu * p0; //first term
        p += 3 * uu * t * p1; //second term
        p += 3 * u * tt * p2; //third term
        p += ttt * p3; //fourth term

        return p;
    }
}
